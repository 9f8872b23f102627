// Stand-in for the Unity engine, not the engine: simple 2D physics on axis-aligned boxes. Bodies fall,
// move and are pushed out of static colliders; overlapping colliders get enter messages once per contact.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Impulse = 1 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public float gravityScale = 1;

        /// <summary>
        /// The mode is ignored and every force acts as an impulse, which matches Unity only for
        /// Impulse, the one mode defined here.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode) => velocity += force / mass;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;

        /// <summary>
        /// The Rigidbody2D on this object or the nearest parent; colliders without one are static.
        /// </summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D body) return body;
                return null;
            }
        }

        /// <summary>
        /// Whether this collider touched any other in the last physics step.
        /// </summary>
        public bool IsTouchingLayers() => Physics2D.Touching(this);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public static class Physics2D
    {
        const float Gravity = -9.81f, Friction = 4, Touch = 1e-3f;
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) ignored.Add(Layers(layer1, layer2)); else ignored.Remove(Layers(layer1, layer2));
        }

        static (int, int) Layers(int a, int b) => (Math.Min(a, b), Math.Max(a, b));
        static bool Ignored(Collider2D a, Collider2D b) => ignored.Contains(Layers(a.gameObject.layer, b.gameObject.layer));

        /// <summary>
        /// How far two boxes overlap on each axis; both positive when they overlap.
        /// </summary>
        static Vector2 Overlap(Vector2 center, Vector2 size, BoxCollider2D other)
        {
            var d = center - (Vector2)other.transform.position;
            return new Vector2((size.x + other.size.x) / 2 - Math.Abs(d.x), (size.y + other.size.y) / 2 - Math.Abs(d.y));
        }

        /// <summary>
        /// The angle is ignored, unlike Unity, which rotates the box by it.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle) =>
            Engine.All<BoxCollider2D>().Where(c => Overlap(point, size, c) is var o && o.x > 0 && o.y > 0).ToArray<Collider2D>();

        internal static void Step(float dt)
        {
            var all = Engine.All<BoxCollider2D>().Select(c => (c, body: c.attachedRigidbody)).ToList();
            var solid = all.Where(s => !s.c.isTrigger && s.body == null).Select(s => s.c).ToList();
            foreach (var body in Engine.All<Rigidbody2D>())
            {
                body.velocity.y += Gravity * body.gravityScale * dt;
                body.transform.position += (Vector3)(body.velocity * dt);
                // A body is pushed out of static colliders only; two bodies overlap freely and
                // only exchange messages, unlike Unity, where dynamic bodies push each other
                // apart.
                foreach (var (c, _) in all.Where(a => a.body == body && !a.c.isTrigger))
                    foreach (var s in solid.Where(s => !Ignored(c, s)))
                    {
                        var o = Overlap(c.transform.position, c.size, s);
                        if (o.x <= 0 || o.y <= 0) continue;
                        var d = c.transform.position - s.transform.position;
                        if (o.x < o.y)
                        {
                            float side = Math.Sign(d.x);
                            body.transform.position += new Vector3(side * o.x, 0);
                            if (body.velocity.x * side < 0) body.velocity.x = 0;
                        }
                        else
                        {
                            float side = Math.Sign(d.y);
                            body.transform.position += new Vector3(0, side * o.y);
                            if (body.velocity.y * side < 0) body.velocity.y = 0;
                            if (side > 0) body.velocity.x = Math.Sign(body.velocity.x) * Math.Max(0, Math.Abs(body.velocity.x) - Friction * dt);
                        }
                    }
            }
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    var (a, b) = (all[i], all[j]);
                    if (a.body == b.body || Ignored(a.c, b.c)) continue;
                    var o = Overlap(a.c.transform.position, a.c.size, b.c);
                    if (o.x > -Touch && o.y > -Touch) now.Add((a.c, b.c));
                }
            foreach (var (a, b) in now.Where(p => !contacts.Contains(p)).ToList())
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Engine.Send(a.gameObject, "OnTriggerEnter2D", b);
                    Engine.Send(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    Engine.Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                    Engine.Send(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                }
            }
            contacts = now;
        }

        internal static bool Touching(Collider2D c) => contacts.Any(p => p.Item1 == c || p.Item2 == c);

        internal static void Reset()
        {
            ignored.Clear();
            contacts.Clear();
        }
    }
}
