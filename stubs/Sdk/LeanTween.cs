// Stand-in for the LeanTween tweening plugin: a move lands on its end position at once; nothing is
// animated and the ease is only kept.
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeInOutQuad,
    easeOutBack
}

public class LTDescr
{
    public LeanTweenType ease { get; private set; }

    public LTDescr setEase(LeanTweenType ease)
    {
        this.ease = ease;
        return this;
    }
}

public static class LeanTween
{
    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        gameObject.transform.localPosition = to;
        return new LTDescr();
    }
}
