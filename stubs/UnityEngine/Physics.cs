// A plain stand-in for the Unity engine: 2D physics with axis-aligned boxes, gravity, ground and triggers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Impulse }

    public enum RigidbodyConstraints2D { FreezeAll = 7 }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal Rigidbody2D Body => GetComponentInParent<Rigidbody2D>();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new(1, 1);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public RigidbodyConstraints2D constraints;

        /// <summary>An impulse on a body of mass 1: the force adds to the velocity.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode) => velocity = new Vector2(velocity.x + force.x, velocity.y + force.y);
    }

    public static class Physics2D
    {
        private static HashSet<(BoxCollider2D, BoxCollider2D)> _contacts = new();

        /// <summary>
        /// The angle is ignored and the box stays axis-aligned, unlike Unity, which rotates the box
        /// by it.
        /// </summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask) =>
            Colliders().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && Overlaps(point, size, c));

        private static List<BoxCollider2D> Colliders() => Engine.Live<BoxCollider2D>().Where(c => c.enabled).ToList();

        private static bool Overlaps(Vector2 point, Vector2 size, BoxCollider2D box)
        {
            Vector2 center = box.transform.position;
            return Math.Abs(point.x - center.x) * 2 < size.x + box.size.x && Math.Abs(point.y - center.y) * 2 < size.y + box.size.y;
        }

        /// <summary>Moves the bodies, rests a falling one on a solid collider that has no body, then sends the new trigger contacts.</summary>
        internal static void Step()
        {
            var colliders = Colliders();
            foreach (var body in Engine.Live<Rigidbody2D>())
            {
                if (body.constraints == RigidbodyConstraints2D.FreezeAll)
                {
                    body.velocity = Vector2.zero;
                    continue;
                }
                body.velocity.y -= 9.81f * body.gravityScale * Time.deltaTime;
                var from = body.transform.position;
                var to = new Vector3(from.x + body.velocity.x * Time.deltaTime, from.y + body.velocity.y * Time.deltaTime, from.z);
                var box = body.GetComponent<BoxCollider2D>();
                if (box != null && box.enabled && !box.isTrigger && body.velocity.y <= 0)
                {
                    foreach (var ground in colliders.Where(c => !c.isTrigger && c.Body == null && Overlaps(to, box.size, c)))
                    {
                        float top = ground.transform.position.y + ground.size.y / 2;
                        if (from.y - box.size.y / 2 >= top - 0.001f)
                        {
                            to.y = top + box.size.y / 2;
                            body.velocity.y = 0;
                        }
                    }
                }
                body.transform.position = to;
            }

            var contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    // Two bodiless colliders also count here, while Unity needs a Rigidbody2D on
                    // one of them.
                    if ((a.isTrigger || b.isTrigger) && (a.Body == null || a.Body != b.Body) && Overlaps(a.transform.position, a.size, b))
                    {
                        contacts.Add((a, b));
                    }
                }
            }
            // Only entering is sent; there is no OnTriggerStay2D or OnTriggerExit2D, which Unity
            // also sends.
            foreach (var (a, b) in contacts.Where(c => !_contacts.Contains(c)).ToList())
            {
                a.gameObject.SendMessage("OnTriggerEnter2D", b);
                b.gameObject.SendMessage("OnTriggerEnter2D", a);
            }
            _contacts = contacts;
        }
    }
}
