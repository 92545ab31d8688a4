// Stand-in for the Unity engine's 2D physics: axis-aligned boxes, bodies of mass 1, gravity,
// stops against static colliders with friction, overlap queries and contact messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;

        /// <summary>Moves along one axis, then stops against each static collider it went into;
        /// the velocity lost there takes friction off the other axis.</summary>
        internal void Move(Vector2 step, Collider2D own, List<Collider2D> solids)
        {
            transform.position += (Vector3)step;
            if (own == null || own.isTrigger) return;
            foreach (var s in solids)
            {
                if (!Physics2D.Meets(own, s, -1e-3f)) continue;
                var p = transform.position;
                float mu = MathF.Sqrt(Physics2D.Friction(own) * Physics2D.Friction(s));
                if (step.x != 0)
                {
                    p.x = step.x > 0 ? s.Min.x - own.Max.x + p.x : s.Max.x - own.Min.x + p.x;
                    velocity.y = Slow(velocity.y, mu * Math.Abs(velocity.x));
                    velocity.x = 0;
                }
                else
                {
                    p.y = step.y > 0 ? s.Min.y - own.Max.y + p.y : s.Max.y - own.Min.y + p.y;
                    velocity.x = Slow(velocity.x, mu * Math.Abs(velocity.y));
                    velocity.y = 0;
                }
                transform.position = p;
            }
        }

        static float Slow(float v, float by) => v > 0 ? Math.Max(0, v - by) : Math.Min(0, v + by);
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public PhysicsMaterial2D sharedMaterial;
        internal virtual Vector2 Min => transform.position;
        internal virtual Vector2 Max => transform.position;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;
        internal override Vector2 Min => (Vector2)transform.position + offset - size * 0.5f;
        internal override Vector2 Max => (Vector2)transform.position + offset + size * 0.5f;
    }

    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
    }

    public class Collision2D
    {
        public GameObject gameObject { get; }
        public Collision2D(GameObject other) { gameObject = other; }
    }

    public static class Physics2D
    {
        static readonly Vector2 gravity = new Vector2(0, -9.81f);
        internal static Dictionary<(int, int), (Collider2D a, Collider2D b)> contacts = new Dictionary<(int, int), (Collider2D, Collider2D)>();

        /// <summary>The first active collider on a layer in the mask whose box meets the box, edges
        /// included; the angle is ignored.</summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            Vector2 min = point - size * 0.5f, max = point + size * 0.5f;
            return Colliders().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && Meets(min, max, c.Min, c.Max, 1e-3f));
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask) => OverlapBox(point, Vector2.zero, 0, layerMask);

        internal static bool Meets(Collider2D a, Collider2D b, float pad) => Meets(a.Min, a.Max, b.Min, b.Max, pad);

        static bool Meets(Vector2 minA, Vector2 maxA, Vector2 minB, Vector2 maxB, float pad) =>
            minA.x <= maxB.x + pad && maxA.x >= minB.x - pad && minA.y <= maxB.y + pad && maxA.y >= minB.y - pad;

        internal static float Friction(Collider2D c) => c.sharedMaterial ? c.sharedMaterial.friction : 0.4f;

        static List<Collider2D> Colliders() =>
            Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();

        static bool HasBody(Collider2D c) => c.GetComponent<Rigidbody2D>();

        /// <summary>One fixed step: bodies fall and move, then contacts that began or ended send
        /// their messages to both objects.</summary>
        internal static void Simulate(float dt)
        {
            var cols = Colliders();
            // Colliders with a body are never solids, so two bodies pass through each other here;
            // in Unity, two dynamic bodies collide.
            var solids = cols.Where(c => !c.isTrigger && !HasBody(c)).ToList();
            foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>())
            {
                rb.velocity += gravity * (rb.gravityScale * dt);
                var own = rb.GetComponent<Collider2D>();
                rb.Move(new Vector2(rb.velocity.x * dt, 0), own, solids);
                rb.Move(new Vector2(0, rb.velocity.y * dt), own, solids);
            }

            var now = new Dictionary<(int, int), (Collider2D a, Collider2D b)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    if (a.gameObject == b.gameObject || !HasBody(a) && !HasBody(b) || !Meets(a, b, 1e-3f)) continue;
                    now[a.id < b.id ? (a.id, b.id) : (b.id, a.id)] = (a, b);
                }
            var before = contacts;
            contacts = now;
            foreach (var pair in now)
            {
                if (before.ContainsKey(pair.Key)) continue;
                var (a, b) = pair.Value;
                if (a.isTrigger || b.isTrigger)
                {
                    Host.SendAll(a.gameObject, "OnTriggerEnter2D", b);
                    Host.SendAll(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    Host.SendAll(a.gameObject, "OnCollisionEnter2D", new Collision2D(b.gameObject));
                    Host.SendAll(b.gameObject, "OnCollisionEnter2D", new Collision2D(a.gameObject));
                }
            }
            foreach (var pair in before)
            {
                var (a, b) = pair.Value;
                // Ended trigger contacts send nothing here, whereas Unity sends OnTriggerExit2D.
                if (now.ContainsKey(pair.Key) || a.isTrigger || b.isTrigger || !a || !b || !a.isActiveAndEnabled || !b.isActiveAndEnabled) continue;
                Host.SendAll(a.gameObject, "OnCollisionExit2D", new Collision2D(b.gameObject));
                Host.SendAll(b.gameObject, "OnCollisionExit2D", new Collision2D(a.gameObject));
            }
        }
    }
}
