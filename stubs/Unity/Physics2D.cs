// Stand-in for Unity's 2D physics. Each fixed step Rigidbody2D integrates velocity, forces and
// gravity; then every pair of touching colliders (active, enabled, on layers that collide, at least
// one on a moving simulated body) raises OnTriggerEnter2D/Stay2D/Exit2D when either is a trigger,
// else OnCollisionEnter2D/Stay2D/Exit2D, and solid pairs are pushed apart along the axis of least
// penetration, losing their approaching velocity into each other (static colliders, and Static or
// Kinematic bodies, do not move). The messages go to the MonoBehaviours on each collider's object
// and on its body's object. Colliders are axis-aligned boxes, without rotation or scale; the
// overlap queries test the same shapes. The layer collision matrix is this game's
// project setting, read from how the code uses its layers (see LayerCollisionMatrix).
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

    public sealed class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public RigidbodyType2D bodyType;
        public bool simulated = true;
        public bool freezeRotation;
        private Vector2 _force;

        public void AddForce(Vector2 force) => _force += force;

        public void SetRotation(float angle)
        {
            transform.rotation = Quaternion.Euler(0f, 0f, angle);
        }

        // The share of a push this body takes: 0 for bodies that do not move on contact.
        internal float InverseMass => bodyType == RigidbodyType2D.Dynamic ? 1f / mass : 0f;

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

        // The body the collider moves with: the nearest Rigidbody2D on its object or above it.
        internal Rigidbody2D AttachedBody
        {
            get
            {
                for (Transform t = transform; t != null; t = t._parent)
                {
                    Rigidbody2D body = t._gameObject.GetComponent<Rigidbody2D>();
                    if (!Object.IsNull(body))
                    {
                        return body;
                    }
                }
                return null;
            }
        }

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

    // What a collision message tells the receiver: collider is the other side's collider.
    public sealed class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }

    public struct ContactFilter2D
    {
        public bool useLayerMask;
        public LayerMask layerMask;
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
            return !collider.isTrigger;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        // Shapes closer than this count as touching, as Unity's default contact offset does, so a
        // contact lasts while two bodies rest against each other.
        private const float ContactOffset = 0.01f;

        private static readonly int[] s_collidesWith = LayerCollisionMatrix();

        private struct Contact
        {
            public Collider2D a;
            public Collider2D b;
            public bool trigger;
        }

        private static readonly List<Rigidbody2D> s_bodies = new List<Rigidbody2D>();
        private static readonly List<Collider2D> s_colliders = new List<Collider2D>();
        private static readonly List<Rigidbody2D> s_attached = new List<Rigidbody2D>();
        private static Dictionary<long, Contact> s_contacts = new Dictionary<long, Contact>();
        private static Dictionary<long, Contact> s_lastContacts = new Dictionary<long, Contact>();
        private static readonly List<Contact> s_messages = new List<Contact>();

        // The game's layer collision matrix (project settings; the code sets none). Every layer
        // collides with every other, as in a new Unity project, except:
        // - IgnoreCollision collides with nothing: corpses, spent and stuck projectiles move there.
        // - units of one side do not collide with each other: DwarfCombat's OnCollisionEnter2D and
        //   Stay2D take the other unit's melee attack without asking its side.
        // - a side's arrows (ArrowPlayer, ArrowEnemy) miss that side and its heal projectiles
        //   (HealPlayer, HealEnemy) miss the other side: the projectiles' OnTriggerEnter2D hit or
        //   heal any unit they touch, and they start at their thrower.
        // - projectiles do not collide with each other.
        private static int[] LayerCollisionMatrix()
        {
            int[] collidesWith = Enumerable.Repeat(-1, 32).ToArray();
            void Ignore(string first, string second)
            {
                int a = LayerMask.NameToLayer(first);
                int b = LayerMask.NameToLayer(second);
                collidesWith[a] &= ~(1 << b);
                collidesWith[b] &= ~(1 << a);
            }
            int ignoreCollision = LayerMask.NameToLayer("IgnoreCollision");
            for (int layer = 0; layer < 32; layer++)
            {
                collidesWith[layer] &= ~(1 << ignoreCollision);
            }
            collidesWith[ignoreCollision] = 0;
            Ignore("Player", "Player");
            Ignore("Enemy", "Enemy");
            Ignore("ArrowPlayer", "Player");
            Ignore("ArrowEnemy", "Enemy");
            Ignore("HealPlayer", "Enemy");
            Ignore("HealEnemy", "Player");
            string[] projectiles = { "ArrowPlayer", "ArrowEnemy", "HealPlayer", "HealEnemy" };
            foreach (string first in projectiles)
            {
                foreach (string second in projectiles)
                {
                    Ignore(first, second);
                }
            }
            return collidesWith;
        }

        // Colliders that take part in physics: on an active object, enabled, and not on a body that
        // was taken out of the simulation.
        internal static IEnumerable<Collider2D> LiveColliders()
        {
            return SceneManagement.SceneManager.AllLiveObjects()
                .Where(go => go.activeInHierarchy)
                .SelectMany(go => go._components.OfType<Collider2D>())
                .Where(c => c.enabled && !c._destroyed && (c.AttachedBody?.simulated ?? true));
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

        // One fixed step: bodies move, touching pairs are found and solid ones pushed apart, then
        // the contact messages go out (Enter for new pairs, Stay for lasting ones, Exit for pairs
        // that ended, also when a side was disabled or destroyed).
        internal static void Step(float dt)
        {
            s_bodies.Clear();
            s_colliders.Clear();
            s_attached.Clear();
            foreach (GameObject go in SceneManagement.SceneManager.AllLiveObjects())
            {
                bool active = go.activeInHierarchy;
                foreach (Component component in go._components)
                {
                    if (component is Rigidbody2D body && !body._destroyed)
                    {
                        s_bodies.Add(body);
                    }
                    else if (active && component is Collider2D collider && collider.enabled && !collider._destroyed)
                    {
                        s_colliders.Add(collider);
                    }
                }
            }
            foreach (Rigidbody2D body in s_bodies)
            {
                body.Step(dt);
            }
            for (int i = 0; i < s_colliders.Count; i++)
            {
                s_attached.Add(s_colliders[i].AttachedBody);
            }

            (s_lastContacts, s_contacts) = (s_contacts, s_lastContacts);
            s_contacts.Clear();
            for (int i = 0; i < s_colliders.Count; i++)
            {
                for (int j = i + 1; j < s_colliders.Count; j++)
                {
                    Touch(s_colliders[i], s_attached[i], s_colliders[j], s_attached[j]);
                }
            }

            s_messages.Clear();
            s_messages.AddRange(s_contacts.Values);
            foreach (Contact contact in s_messages)
            {
                bool lasting = s_lastContacts.Remove(Key(contact.a, contact.b));
                if (lasting)
                {
                    Send(contact, "OnTriggerStay2D", "OnCollisionStay2D");
                }
                else
                {
                    Send(contact, "OnTriggerEnter2D", "OnCollisionEnter2D");
                }
            }
            s_messages.Clear();
            s_messages.AddRange(s_lastContacts.Values);
            foreach (Contact contact in s_messages)
            {
                Send(contact, "OnTriggerExit2D", "OnCollisionExit2D");
            }
            s_lastContacts.Clear();
        }

        private static long Key(Collider2D a, Collider2D b)
        {
            return a._id < b._id ? ((long)a._id << 32) | (uint)b._id : ((long)b._id << 32) | (uint)a._id;
        }

        // Records the pair as a contact when it may touch and does, and pushes solid pairs apart.
        private static void Touch(Collider2D a, Rigidbody2D bodyA, Collider2D b, Rigidbody2D bodyB)
        {
            if ((bodyA != null && !bodyA.simulated) || (bodyB != null && !bodyB.simulated))
            {
                return;
            }
            if (bodyA != null && ReferenceEquals(bodyA, bodyB))
            {
                return;
            }
            if ((s_collidesWith[a.gameObject.layer] & (1 << b.gameObject.layer)) == 0)
            {
                return;
            }
            bool trigger = a.isTrigger || b.isTrigger;
            RigidbodyType2D typeA = bodyA?.bodyType ?? RigidbodyType2D.Static;
            RigidbodyType2D typeB = bodyB?.bodyType ?? RigidbodyType2D.Static;
            bool moving = trigger
                ? typeA != RigidbodyType2D.Static || typeB != RigidbodyType2D.Static
                : typeA == RigidbodyType2D.Dynamic || typeB == RigidbodyType2D.Dynamic;
            if (!moving)
            {
                return;
            }
            float penetration = Penetration(a, b, out Vector2 normal);
            if (penetration <= -ContactOffset)
            {
                return;
            }
            s_contacts[Key(a, b)] = new Contact { a = a, b = b, trigger = trigger };
            if (!trigger)
            {
                Separate(bodyA, bodyB, normal, penetration);
            }
        }

        // How deep shape b reaches into shape a (negative: the gap between them), and the direction
        // from a to b along which they are pushed apart.
        private static float Penetration(Collider2D a, Collider2D b, out Vector2 normal)
        {
            return BoxBoxPenetration(a.Center, a.HalfExtents, b.Center, b.HalfExtents, out normal);
        }

        private static float BoxBoxPenetration(Vector2 centerA, Vector2 halfA, Vector2 centerB, Vector2 halfB, out Vector2 normal)
        {
            Vector2 d = centerB - centerA;
            float px = halfA.x + halfB.x - Mathf.Abs(d.x);
            float py = halfA.y + halfB.y - Mathf.Abs(d.y);
            normal = px < py ? new Vector2(d.x < 0f ? -1f : 1f, 0f) : new Vector2(0f, d.y < 0f ? -1f : 1f);
            if (px > 0f && py > 0f)
            {
                return Mathf.Min(px, py);
            }
            float gapX = Mathf.Max(-px, 0f);
            float gapY = Mathf.Max(-py, 0f);
            return -Mathf.Sqrt(gapX * gapX + gapY * gapY);
        }

        // Moves overlapping bodies apart in proportion to their inverse mass and takes away the
        // velocity with which they approach each other, sharing it out by momentum.
        private static void Separate(Rigidbody2D bodyA, Rigidbody2D bodyB, Vector2 normal, float penetration)
        {
            float inverseA = bodyA?.InverseMass ?? 0f;
            float inverseB = bodyB?.InverseMass ?? 0f;
            float inverseSum = inverseA + inverseB;
            if (inverseSum <= 0f)
            {
                return;
            }
            if (penetration > 0f)
            {
                Vector2 correction = normal * (penetration / inverseSum);
                if (inverseA > 0f)
                {
                    bodyA.transform.position -= (Vector3)(correction * inverseA);
                }
                if (inverseB > 0f)
                {
                    bodyB.transform.position += (Vector3)(correction * inverseB);
                }
            }
            Vector2 velocityA = bodyA != null && bodyA.bodyType != RigidbodyType2D.Static ? bodyA.linearVelocity : Vector2.zero;
            Vector2 velocityB = bodyB != null && bodyB.bodyType != RigidbodyType2D.Static ? bodyB.linearVelocity : Vector2.zero;
            Vector2 relative = velocityB - velocityA;
            float approach = relative.x * normal.x + relative.y * normal.y;
            if (approach >= 0f)
            {
                return;
            }
            Vector2 impulse = normal * (-approach / inverseSum);
            if (inverseA > 0f)
            {
                bodyA.linearVelocity -= impulse * inverseA;
            }
            if (inverseB > 0f)
            {
                bodyB.linearVelocity += impulse * inverseB;
            }
        }

        // The trigger or the collision message, to both sides of the contact.
        private static void Send(Contact contact, string triggerMessage, string collisionMessage)
        {
            string message = contact.trigger ? triggerMessage : collisionMessage;
            SendTo(contact.a, contact.b, message, contact.trigger);
            SendTo(contact.b, contact.a, message, contact.trigger);
        }

        // The message goes to the MonoBehaviours (enabled or not, as in Unity) on the collider's
        // object and, when the collider sits on a child, on its body's object.
        private static void SendTo(Collider2D self, Collider2D other, string message, bool trigger)
        {
            object argument = trigger ? other : (object)new Collision2D { collider = other };
            GameObject own = self.gameObject;
            SendToObject(own, message, argument);
            Rigidbody2D body = self._destroyed ? null : self.AttachedBody;
            if (body != null && body.gameObject != own)
            {
                SendToObject(body.gameObject, message, argument);
            }
        }

        private static void SendToObject(GameObject go, string message, object argument)
        {
            if (!Life.IsLive(go))
            {
                return;
            }
            List<Component> components = go._components;
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] is MonoBehaviour behaviour && !behaviour._destroyed && behaviour._awoken)
                {
                    Life.Call(behaviour, message, argument);
                }
            }
        }
    }
}
