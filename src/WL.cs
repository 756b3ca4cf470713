using System.Collections.Generic;

/// <summary>
/// A listed word and the grid cells it fills.
/// </summary>
public class WL
{
    public string str;
    public List<INDEX> indexLst;

    public WL(string _str, List<INDEX> _indexLst)
    {
        str = _str;
        indexLst = _indexLst;
    }
}
