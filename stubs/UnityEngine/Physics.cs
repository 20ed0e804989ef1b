// Stand-in for Unity's 2D physics: bodies that integrate velocity, drag and forces (no gravity, no bounce),
// circle colliders, and the raycast the game uses to hit sprite buttons.
using System.Linq;

namespace UnityEngine
{
    public partial class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity, drag;
        Vector2 force;
        public void AddForce(Vector2 f) { force += f; }

        internal void Integrate(float dt)
        {
            velocity = (velocity + force * dt) * Mathf.Clamp01(1 - drag * dt);
            force = Vector2.zero;
            transform.position += (Vector3)(velocity * dt);
            transform.rotation = Quaternion.Euler(0, 0, angularVelocity * dt) * transform.rotation;
        }
    }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public partial class Collider2D : Behaviour
    {
        internal virtual float Radius => 0.5f;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.gameObject.GetComponent<Rigidbody2D>() is Rigidbody2D rb) return rb;
                return null;
            }
        }

        internal Vector2 Center => transform.position;
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return Radius * System.Math.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        internal bool Overlaps(Collider2D o) => (Center - o.Center).magnitude < WorldRadius + o.WorldRadius;
        internal bool Contains(Vector2 p) => (Center - p).magnitude <= WorldRadius;
    }

    public partial class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float Radius => radius;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Transform transform => collider?.transform;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public static partial class Physics2D
    {
        // A ray from the camera hits the collider under its origin; the nearest centre wins.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            // Direction and distance are ignored, so only colliders containing the origin are hit;
            // Unity casts along the direction up to the distance and reports the first collider
            // along the ray.
            Collider2D hit = Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>())
                .Where(c => c.enabled && c.Contains(origin)).OrderBy(c => (c.Center - origin).magnitude).FirstOrDefault();
            return new RaycastHit2D { collider = hit, point = origin };
        }

        internal static void Simulate(float dt)
        {
            foreach (GameObject g in Engine.Live().Where(g => g.activeInHierarchy))
            {
                g.GetComponent<Rigidbody2D>()?.Integrate(dt);
                if (g.GetComponent<Rigidbody>() is Rigidbody rb) g.transform.position += rb.velocity * dt;
            }
        }
    }
}
