// Stand-in for Unity's 2D physics: Rigidbody2D integrates velocity, forces and gravity each fixed
// step; colliders are axis-aligned shapes that the overlap queries test.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public RigidbodyType2D bodyType;
        public bool simulated = true;
        public bool freezeRotation;
        public float rotation;
        private Vector2 _force;

        public Vector2 position => transform.position;

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (mode == ForceMode2D.Impulse)
            {
                linearVelocity += force / mass;
            }
            else
            {
                _force += force;
            }
        }

        public void SetRotation(float angle)
        {
            rotation = angle;
            transform.rotation = Quaternion.Euler(0f, 0f, angle);
        }

        internal void Step(float dt)
        {
            if (!simulated || bodyType == RigidbodyType2D.Static || !gameObject.activeInHierarchy)
            {
                _force = Vector2.zero;
                return;
            }
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                linearVelocity += (_force / mass + Physics2D.gravity * gravityScale) * dt;
            }
            _force = Vector2.zero;
            transform.position += (Vector3)(linearVelocity * dt);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal virtual Vector2 HalfExtents => Vector2.zero;

        internal Vector2 Center => (Vector2)transform.position + offset;

        // Distance from a point to this shape, 0 when the point is inside.
        internal virtual float DistanceTo(Vector2 point)
        {
            Vector2 d = point - Center;
            float dx = Mathf.Max(Mathf.Abs(d.x) - HalfExtents.x, 0f);
            float dy = Mathf.Max(Mathf.Abs(d.y) - HalfExtents.y, 0f);
            return Mathf.Sqrt(dx * dx + dy * dy);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 HalfExtents => size / 2f;
    }

    public sealed class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 HalfExtents => size / 2f;
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float DistanceTo(Vector2 point) => Mathf.Max((point - Center).magnitude - radius, 0f);
    }

    public sealed class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
    }

    public struct ContactFilter2D
    {
        public bool useLayerMask;
        public LayerMask layerMask;
        public bool useTriggers;

        public ContactFilter2D SetLayerMask(LayerMask mask)
        {
            useLayerMask = true;
            layerMask = mask;
            return this;
        }

        internal bool Accepts(Collider2D collider)
        {
            if (useLayerMask && (layerMask.value & (1 << collider.gameObject.layer)) == 0)
            {
                return false;
            }
            return useTriggers || !collider.isTrigger;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        internal static IEnumerable<Collider2D> LiveColliders()
        {
            return SceneManagement.SceneManager.AllLiveObjects()
                .Where(go => go.activeInHierarchy)
                .SelectMany(go => go._components.OfType<Collider2D>())
                .Where(c => c.enabled && !c._destroyed);
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1)
        {
            return OverlapCircleAll(point, radius, layerMask).FirstOrDefault();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1)
        {
            return LiveColliders()
                .Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.DistanceTo(point) <= radius)
                .ToArray();
        }

        public static int OverlapCircle(Vector2 point, float radius, ContactFilter2D contactFilter, Collider2D[] results)
        {
            int count = 0;
            foreach (Collider2D c in LiveColliders().Where(c => contactFilter.Accepts(c) && c.DistanceTo(point) <= radius))
            {
                if (count >= results.Length)
                {
                    break;
                }
                results[count++] = c;
            }
            return count;
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in SceneManagement.SceneManager.AllLiveObjects()
                .SelectMany(go => go._components.OfType<Rigidbody2D>()).ToList())
            {
                body.Step(dt);
            }
        }
    }
}
