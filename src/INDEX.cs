/// <summary>
/// A grid cell: row i, column j.
/// </summary>
public class INDEX
{
    public int i;
    public int j;

    public INDEX(int _i, int _j)
    {
        i = _i;
        j = _j;
    }
}
