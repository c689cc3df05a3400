// Stand-in for the Unity engine: plain 2D physics, bodies moved by their velocity (no gravity) and box colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;

        // A force over one fixed step.
        public void AddForce(Vector2 force) => velocity = velocity + force * (PlayerLoop.step / mass);
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        internal virtual Vector2 Size => Vector2.zero;

        internal Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() != null) return t.GetComponent<Rigidbody2D>();
                return null;
            }
        }

        // Centre and half size in the world, following the transform.
        internal (float x, float y, float w, float h) Box
        {
            get
            {
                Vector3 p = transform.position, s = transform.lossyScale;
                return (p.x + offset.x * s.x, p.y + offset.y * s.y, Math.Abs(Size.x * s.x) / 2, Math.Abs(Size.y * s.y) / 2);
            }
        }

        internal bool Overlaps((float x, float y, float w, float h) b)
        {
            var a = Box;
            return Math.Abs(a.x - b.x) <= a.w + b.w && Math.Abs(a.y - b.y) <= a.h + b.h;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// The angle is ignored in this stub, unlike Unity, which rotates the box by it.
        /// </summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            foreach (Collider2D c in PlayerLoop.All().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()))
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Overlaps((point.x, point.y, size.x / 2, size.y / 2)))
                    return c;
            return null;
        }

        // Moves the bodies, then tells both objects of each touching pair, as triggers or collisions.
        internal static void Step(List<GameObject> objects)
        {
            foreach (Rigidbody2D body in objects.SelectMany(g => g.components.OfType<Rigidbody2D>()))
                body.transform.position = body.transform.position + (Vector3)(body.velocity * Time.deltaTime);

            List<Collider2D> colliders = objects.SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            List<Rigidbody2D> bodies = colliders.Select(c => c.attachedRigidbody).ToList();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (bodies[i] == bodies[j] || !a.Overlaps(b.Box)) continue;
                    touching.Add((a, b));
                    bool was = contacts.Contains((a, b));
                    if (a.isTrigger || b.isTrigger)
                        Tell(a, b, was ? "OnTriggerStay2D" : "OnTriggerEnter2D");
                    else if (!was)
                    {
                        // Only entry is reported for solid pairs: unlike Unity, no
                        // OnCollisionStay2D or OnCollisionExit2D is sent, and overlapping solid
                        // bodies are not pushed apart.
                        PlayerLoop.Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                        PlayerLoop.Send(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                    }
                }
            foreach (var (a, b) in contacts)
                if (!touching.Contains((a, b)) && (a.isTrigger || b.isTrigger) && a && b)
                    Tell(a, b, "OnTriggerExit2D");
            contacts = touching;
        }

        static void Tell(Collider2D a, Collider2D b, string message)
        {
            PlayerLoop.Send(a.gameObject, message, b);
            PlayerLoop.Send(b.gameObject, message, a);
        }
    }
}
