// Stand-in for the engine's colliders: only their enabled switch, which NGUI reads to take taps.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider { }

    public class Collider2D : Collider { }
}
