// A stand-in for the Unity engine: plain 2D physics (bodies with drag, circle and box colliders, bounces,
// trigger messages and a point raycast), run as the physics step of each frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }

        public float mass { get; set; } = 1f;

        public float drag { get; set; }

        public void AddForce(Vector2 force)
        {
            // Velocity changes at once here, whereas Unity applies the force during the next
            // physics step.
            velocity += force / mass * Time.fixedDeltaTime;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        // A body comes to rest below the speed at which the striker counts as stopped (0.05 units in 0.15 s).
        private const float sleepSpeed = 0.35f;
        /// <summary>
        /// Every solid contact bounces by 0.8 here, whereas Unity's default physics material has a
        /// bounciness of 0.
        /// </summary>
        private const float bounce = 0.8f;

        internal static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        // Only the point query that the scripts make: an enabled collider, triggers included, that holds the point.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return new RaycastHit2D { collider = Colliders(Engine.SceneObjects()).FirstOrDefault(c => Holds(c, origin)) };
        }

        private static bool Holds(Collider2D collider, Vector2 point)
        {
            Vector2 offset = point - (Vector2)collider.transform.position;
            if (collider is CircleCollider2D circle)
            {
                // Radius and size are used as given, whereas Unity multiplies them by the object's
                // scale.
                return offset.magnitude <= circle.radius;
            }

            Vector2 size = ((BoxCollider2D)collider).size;
            return Math.Abs(offset.x) <= size.x / 2f && Math.Abs(offset.y) <= size.y / 2f;
        }

        private static List<Collider2D> Colliders(IEnumerable<GameObject> objects)
        {
            return objects.SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
        }

        internal static void Step(List<GameObject> objects)
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody2D body in objects.Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null))
            {
                Move(body, body.velocity * dt);
                body.velocity = body.velocity * (1f / (1f + body.drag * dt));
                // A body stops at once below 0.35 units per second here, whereas Unity's bodies
                // slow by drag and only sleep after staying slow for a while.
                if (body.velocity.magnitude < sleepSpeed)
                {
                    body.velocity = Vector2.zero;
                }
            }

            List<Collider2D> colliders = Colliders(objects);
            var entered = new List<(Collider2D, Collider2D)>();
            var overlapping = new HashSet<(Collider2D, Collider2D)>();

            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = a.GetComponent<Rigidbody2D>(), bodyB = b.GetComponent<Rigidbody2D>();

                    if (a.gameObject == b.gameObject || (bodyA == null && bodyB == null) || !Overlap(a, b, out Vector2 normal, out float depth))
                    {
                        continue;
                    }

                    if (a.isTrigger || b.isTrigger)
                    {
                        overlapping.Add((a, b));
                        if (!touching.Contains((a, b)))
                        {
                            entered.Add((a, b));
                        }
                    }
                    else
                    {
                        Resolve(bodyA, bodyB, normal, depth);
                    }
                }
            }

            touching.Clear();
            touching.UnionWith(overlapping);

            // Only enter messages are sent; Unity also sends OnTriggerStay2D and OnTriggerExit2D.
            foreach (var (a, b) in entered)
            {
                Notify(a.gameObject, b);
                Notify(b.gameObject, a);
            }
        }

        private static void Notify(GameObject obj, Collider2D other)
        {
            foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Send("OnTriggerEnter2D", other);
            }
        }

        private static void Move(Rigidbody2D body, Vector2 by)
        {
            if (body != null)
            {
                body.transform.position += new Vector3(by.x, by.y, 0f);
            }
        }

        // Pushes a and b apart along the normal (from a to b), weighted by mass, and bounces them if they approach.
        private static void Resolve(Rigidbody2D a, Rigidbody2D b, Vector2 normal, float depth)
        {
            float weightA = a == null ? 0f : 1f / a.mass;
            float weightB = b == null ? 0f : 1f / b.mass;
            float total = weightA + weightB;

            Move(a, normal * (-depth * weightA / total));
            Move(b, normal * (depth * weightB / total));

            Vector2 relative = (b == null ? Vector2.zero : b.velocity) - (a == null ? Vector2.zero : a.velocity);
            float approach = relative.x * normal.x + relative.y * normal.y;
            if (approach >= 0f)
            {
                return;
            }

            float impulse = -(1f + bounce) * approach / total;
            if (a != null)
            {
                a.velocity -= normal * (impulse * weightA);
            }
            if (b != null)
            {
                b.velocity += normal * (impulse * weightB);
            }
        }

        // Whether a and b overlap, how deep, and along which normal (from a to b).
        private static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out float depth)
        {
            normal = new Vector2(1f, 0f);
            depth = 0f;

            if (a is BoxCollider2D && b is CircleCollider2D)
            {
                bool hit = Overlap(b, a, out normal, out depth);
                normal = normal * -1f;
                return hit;
            }

            if (!(a is CircleCollider2D circle))
            {
                return false; // two boxes: no such pair moves on the board
            }

            Vector2 centre = a.transform.position;
            Vector2 closest = b.transform.position;
            float reach = circle.radius;

            if (b is CircleCollider2D other)
            {
                reach += other.radius;
            }
            else
            {
                Vector2 half = ((BoxCollider2D)b).size / 2f;
                Vector2 boxCentre = closest;
                closest = new Vector2(Math.Clamp(centre.x, boxCentre.x - half.x, boxCentre.x + half.x), Math.Clamp(centre.y, boxCentre.y - half.y, boxCentre.y + half.y));

                if (closest == centre)
                {
                    // The centre is inside the box: it leaves by the nearest face.
                    float outX = half.x - Math.Abs(centre.x - boxCentre.x);
                    float outY = half.y - Math.Abs(centre.y - boxCentre.y);
                    normal = outX < outY ? new Vector2(centre.x < boxCentre.x ? 1f : -1f, 0f) : new Vector2(0f, centre.y < boxCentre.y ? 1f : -1f);
                    depth = Math.Min(outX, outY) + circle.radius;
                    return true;
                }
            }

            Vector2 apart = closest - centre;
            float distance = apart.magnitude;
            if (distance >= reach)
            {
                return false;
            }
            if (distance > 1e-6f)
            {
                normal = apart / distance;
            }
            depth = reach - distance;
            return true;
        }
    }
}
