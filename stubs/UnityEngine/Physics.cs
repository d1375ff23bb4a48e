// Stand-in for the Unity engine: 2D physics. Bodies move by their velocity; overlapping circles
// raise the trigger and collision messages; there is no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        public Vector2 position
        {
            get { return transform.position; }
            // The transform moves at once in this stub; in Unity, setting the body's position
            // moves the body, and the transform follows only after the next physics step.
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Collision2D
    {
        /// <summary>
        /// A collision here carries only the other object; Unity's also gives contact points,
        /// relative velocity and the colliders involved.
        /// </summary>
        internal Collision2D(GameObject other) { gameObject = other; }

        public GameObject gameObject { get; }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(CircleCollider2D, CircleCollider2D)> s_Contacts = new HashSet<(CircleCollider2D, CircleCollider2D)>();

        static List<CircleCollider2D> Colliders()
        {
            return World.Live<CircleCollider2D>().Where(c => c.enabled).ToList();
        }

        // The nearest collider on a layer in the mask that the ray meets.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D nearest = new RaycastHit2D { distance = float.MaxValue };
            Vector2 d = direction.normalized;
            // Only enabled circle colliders can be hit in this stub; Unity's raycast meets every
            // kind of 2D collider.
            foreach (CircleCollider2D c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                Vector2 m = origin - (Vector2)c.transform.position;
                float b = m.x * d.x + m.y * d.y;
                float along = m.x * m.x + m.y * m.y - c.radius * c.radius;
                float discriminant = b * b - along;
                if (along > 0 && (b > 0 || discriminant < 0))
                {
                    continue;
                }
                float t = along <= 0 ? 0 : -b - (float)Math.Sqrt(discriminant);
                if (t <= distance && t < nearest.distance)
                {
                    nearest = new RaycastHit2D { collider = c, distance = t };
                }
            }
            return nearest.collider == null ? new RaycastHit2D() : nearest;
        }

        internal static void Step(float deltaTime)
        {
            foreach (Rigidbody2D body in World.Live<Rigidbody2D>())
            {
                body.position += body.velocity * deltaTime;
            }

            List<CircleCollider2D> colliders = Colliders();
            HashSet<(CircleCollider2D, CircleCollider2D)> touching = new HashSet<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    CircleCollider2D a = colliders[i];
                    CircleCollider2D b = colliders[j];
                    bool moving = a.GetComponent<Rigidbody2D>() != null || b.GetComponent<Rigidbody2D>() != null;
                    if (moving && !ReferenceEquals(a.gameObject, b.gameObject)
                        && Vector2.Distance(a.transform.position, b.transform.position) < a.radius + b.radius)
                    {
                        touching.Add(a.m_Id < b.m_Id ? (a, b) : (b, a));
                    }
                }
            }
            foreach ((CircleCollider2D a, CircleCollider2D b) in touching.Where(p => !s_Contacts.Contains(p)).ToList())
            {
                Notify(a, b, "Enter");
            }
            foreach ((CircleCollider2D a, CircleCollider2D b) in s_Contacts.Where(p => !touching.Contains(p)).ToList())
            {
                Notify(a, b, "Exit");
            }
            s_Contacts.Clear();
            s_Contacts.UnionWith(touching);
        }

        static void Notify(CircleCollider2D a, CircleCollider2D b, string phase)
        {
            if (a.m_Destroyed || b.m_Destroyed)
            {
                return;
            }
            if (a.isTrigger || b.isTrigger)
            {
                World.SendToObject(a.gameObject, "OnTrigger" + phase + "2D", b);
                World.SendToObject(b.gameObject, "OnTrigger" + phase + "2D", a);
            }
            else
            {
                World.SendToObject(a.gameObject, "OnCollision" + phase + "2D", new Collision2D(b.gameObject));
                World.SendToObject(b.gameObject, "OnCollision" + phase + "2D", new Collision2D(a.gameObject));
            }
        }
    }
}
