using DG.Tweening;
using UnityEngine;

public class ScaleUp : MonoBehaviour
{
    /// <summary>
    /// Tweens this object's uniform scale to sc over time seconds.
    /// </summary>
    public void SU(float sc, float time)
    {
        transform.DOScale(sc, time);
    }
}
