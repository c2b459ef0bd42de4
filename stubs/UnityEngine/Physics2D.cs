// Stand-in for the Unity engine (not available here): plain box physics for 2D bodies and triggers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Impulse
    }

    /// <summary>
    /// A box of the given size around its object's position.
    /// </summary>
    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;
        internal readonly HashSet<Collider2D> triggersTouched = new HashSet<Collider2D>();

        internal bool Overlaps(Collider2D other)
        {
            Vector3 d = transform.position - other.transform.position;
            return Mathf.Abs(d.x) * 2 < size.x + other.size.x - 0.001f && Mathf.Abs(d.y) * 2 < size.y + other.size.y - 0.001f;
        }
    }

    /// <summary>
    /// A body of mass 1 that falls, moves by its velocity and is stopped by solid boxes.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            velocity.x += force.x;
            velocity.y += force.y;
        }
    }

    public struct RaycastHit2D
    {
        internal Collider2D collider;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>
        /// Meets the first solid box that the segment crosses or starts inside.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            foreach (Collider2D c in Colliders().Where(c => !c.isTrigger))
            {
                Vector3 p = c.transform.position;
                float near = 0;
                float far = distance;
                if (Slab(origin.x, direction.x, p.x, c.size.x, ref near, ref far) && Slab(origin.y, direction.y, p.y, c.size.y, ref near, ref far))
                {
                    return new RaycastHit2D { collider = c };
                }
            }
            return new RaycastHit2D();
        }

        private static bool Slab(float origin, float direction, float centre, float size, ref float near, ref float far)
        {
            float a = centre - size / 2 - origin;
            float b = centre + size / 2 - origin;
            if (direction == 0)
            {
                return a <= 0 && b >= 0;
            }
            near = Math.Max(near, Math.Min(a / direction, b / direction));
            far = Math.Min(far, Math.Max(a / direction, b / direction));
            return near <= far;
        }

        private static Collider2D Blocking(Collider2D box, List<Collider2D> colliders) =>
            colliders.FirstOrDefault(c => !c.isTrigger && c != box && c.Overlaps(box));

        private static List<Collider2D> Colliders() =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider2D>()).ToList();

        /// <summary>
        /// Moves each body along x, then y, out of any solid box it runs into; a body resting on a
        /// box is slowed along x. Then sends trigger enters and exits to both objects.
        /// </summary>
        internal static void Step()
        {
            List<Collider2D> colliders = Colliders();
            foreach (Collider2D box in colliders.Where(c => c.GetComponent<Rigidbody2D>() != null))
            {
                Rigidbody2D body = box.GetComponent<Rigidbody2D>();
                Transform t = box.transform;
                body.velocity.y -= 9.81f * body.gravityScale * Time.deltaTime;
                t.position.x += body.velocity.x * Time.deltaTime;
                Collider2D wall = Blocking(box, colliders);
                if (wall != null)
                {
                    t.position.x = wall.transform.position.x - Math.Sign(body.velocity.x) * (wall.size.x + box.size.x) / 2;
                    body.velocity.x = 0;
                }
                t.position.y += body.velocity.y * Time.deltaTime;
                Collider2D ground = Blocking(box, colliders);
                if (ground != null)
                {
                    t.position.y = ground.transform.position.y - Math.Sign(body.velocity.y) * (ground.size.y + box.size.y) / 2;
                    if (body.velocity.y < 0)
                    {
                        body.velocity.x *= 0.85f;
                    }
                    body.velocity.y = 0;
                }
                foreach (Collider2D trigger in colliders.Where(c => c.isTrigger).Union(box.triggersTouched).ToList())
                {
                    bool touching = trigger.gameObject.activeInHierarchy && trigger.Overlaps(box);
                    if (touching ? box.triggersTouched.Add(trigger) : box.triggersTouched.Remove(trigger))
                    {
                        string message = touching ? "OnTriggerEnter2D" : "OnTriggerExit2D";
                        Engine.Send(trigger.gameObject, message, box);
                        Engine.Send(box.gameObject, message, trigger);
                    }
                }
            }
        }
    }
}
