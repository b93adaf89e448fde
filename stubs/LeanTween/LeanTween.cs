// Stand-in for the LeanTween tweening plugin: moveLocal slides an object's local position to its
// target over the time given, frame by frame in the engine's loop; the easing is taken and the
// slide stays linear. Not the plugin.
using UnityEngine;

public enum LeanTweenType { notUsed, linear, easeInQuad, easeOutQuad, easeInOutQuad, easeOutBack }

public class LTDescr
{
    public LTDescr setEase(LeanTweenType ease) { return this; }
}

public static class LeanTween
{
    public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
    {
        var mover = go.AddComponent<LocalMover>();
        mover.from = go.transform.localPosition;
        mover.to = to;
        mover.time = time;
        return new LTDescr();
    }

    class LocalMover : MonoBehaviour
    {
        internal Vector3 from, to;
        internal float time, elapsed;

        void Update()
        {
            elapsed += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(from, to, time > 0f ? elapsed / time : 1f);
            if (elapsed >= time) Destroy(this);
        }
    }
}
