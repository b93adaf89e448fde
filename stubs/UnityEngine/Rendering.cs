// Stand-in for the engine's renderers and particle systems: nothing is drawn. A renderer's bounds
// are its object's unit square at its position; a particle system only keeps whether it emits and
// plays.
namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public void Encapsulate(Bounds b)
        {
            Vector3 lo = new Vector3(Mathf.Min(min.x, b.min.x), Mathf.Min(min.y, b.min.y), Mathf.Min(min.z, b.min.z));
            Vector3 hi = new Vector3(Mathf.Max(max.x, b.max.x), Mathf.Max(max.y, b.max.y), Mathf.Max(max.z, b.max.z));
            center = (lo + hi) * 0.5f;
            size = hi - lo;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
        public int sortingOrder;
    }

    public class ParticleSystem : Component
    {
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get { return system.emitting; } set { system.emitting = value; } }
        }

        bool emitting = true;
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// withChildren is ignored: child particle systems are not played, unlike Unity.
        /// </summary>
        public void Play(bool withChildren = true) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
