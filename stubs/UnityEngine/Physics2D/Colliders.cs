// Stand-in for Unity's 2D physics module (UnityEngine Collider2D family, Rigidbody2D, RaycastHit2D, Ray2D, Collision2D): world shapes from the transform, velocity moved each frame, no forces.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public bool simulated = true;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public RigidbodyConstraints2D constraints;
        public float drag;
        public bool freezeRotation;

        private bool m_Sleeping;

        public Rigidbody2D()
        {
            Physics2D.EnsureTicker();
        }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public float rotation
        {
            get => transform.eulerAngles.z;
            set => transform.rotation = Quaternion.Euler(0f, 0f, value);
        }

        /// <summary>
        /// This moves the transform at once. In Unity, MovePosition takes effect during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector2 position)
        {
            this.position = position;
        }

        /// <summary>
        /// This stub only moves the transform by velocity and angular velocity and damps velocity
        /// by drag. Unlike Unity, it applies no gravity to Dynamic bodies and pushes no overlapping
        /// bodies apart. Nothing sets m_Sleeping, so a body never sleeps here.
        /// </summary>
        internal void Step(float dt)
        {
            if (!simulated || m_Sleeping || bodyType == RigidbodyType2D.Static)
            {
                return;
            }
            Vector2 v = velocity;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
            {
                v.x = 0f;
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
            {
                v.y = 0f;
            }
            if (v != Vector2.zero)
            {
                position = position + v * dt;
            }
            if (angularVelocity != 0f && !freezeRotation && (constraints & RigidbodyConstraints2D.FreezeRotation) == 0)
            {
                rotation = rotation + angularVelocity * dt;
            }
            if (drag > 0f && bodyType == RigidbodyType2D.Dynamic)
            {
                velocity *= Mathf.Clamp01(1f - drag * dt);
            }
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        protected Collider2D()
        {
            Physics2D.EnsureTicker();
        }

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public Bounds bounds
        {
            get
            {
                Shape2D s = GetShape();
                Vector2 min = s.Min;
                Vector2 max = s.Max;
                Vector2 c = (min + max) * 0.5f;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(max.x - min.x, max.y - min.y, 0f));
            }
        }

        internal abstract Shape2D GetShape();

        public bool OverlapPoint(Vector2 point)
        {
            return GetShape().Contains(point);
        }

        public Vector2 ClosestPoint(Vector2 position)
        {
            return GetShape().ClosestPoint(position);
        }

        internal Vector2 WorldPoint(Vector2 local)
        {
            Vector3 p = transform.TransformPoint(new Vector3(local.x, local.y, 0f));
            return new Vector2(p.x, p.y);
        }

        internal float WorldScale
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public float edgeRadius;

        internal override Shape2D GetShape()
        {
            Vector2 h = size * 0.5f;
            return Shape2D.Polygon(new[]
            {
                WorldPoint(offset + new Vector2(-h.x, -h.y)),
                WorldPoint(offset + new Vector2(h.x, -h.y)),
                WorldPoint(offset + new Vector2(h.x, h.y)),
                WorldPoint(offset + new Vector2(-h.x, h.y))
            }, edgeRadius * WorldScale);
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Shape2D GetShape()
        {
            return Shape2D.Circle(WorldPoint(offset), radius * WorldScale);
        }
    }

    /// <summary>
    /// Only the first path is reachable, through points. Unity's pathCount, GetPath and SetPath for
    /// further paths are not in this stub.
    /// </summary>
    public sealed class PolygonCollider2D : Collider2D
    {
        private readonly List<Vector2[]> m_Paths = new List<Vector2[]>
        {
            new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }
        };

        public Vector2[] points
        {
            get => (Vector2[])m_Paths[0].Clone();
            set
            {
                m_Paths[0] = value != null ? (Vector2[])value.Clone() : new Vector2[0];
            }
        }

        public void CreatePrimitive(int sides, Vector2 scale, Vector2 offset)
        {
            if (sides < 3)
            {
                Debug.LogWarning("Cannot create a 2D polygon primitive collider with less than three sides.");
                return;
            }
            Vector2[] pts = new Vector2[sides];
            for (int i = 0; i < sides; i++)
            {
                float a = Mathf.PI * 2f * i / sides;
                pts[i] = new Vector2(Mathf.Sin(a) * scale.x * 0.5f, Mathf.Cos(a) * scale.y * 0.5f) + offset;
            }
            m_Paths.Clear();
            m_Paths.Add(pts);
        }

        internal override Shape2D GetShape()
        {
            List<Vector2[]> world = new List<Vector2[]>();
            foreach (Vector2[] path in m_Paths)
            {
                Vector2[] w = new Vector2[path.Length];
                for (int i = 0; i < path.Length; i++)
                {
                    w[i] = WorldPoint(offset + path[i]);
                }
                world.Add(w);
            }
            return Shape2D.Paths(world);
        }
    }

    public struct Ray2D
    {
        private Vector2 m_Origin;
        private Vector2 m_Direction;

        public Ray2D(Vector2 origin, Vector2 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector2 origin
        {
            get => m_Origin;
            set => m_Origin = value;
        }

        public Vector2 direction
        {
            get => m_Direction;
            set => m_Direction = value.normalized;
        }

        public override string ToString()
        {
            return "Origin: " + m_Origin + ", Dir: " + m_Direction;
        }
    }

    public struct RaycastHit2D
    {
        private Collider2D m_Collider;

        public Vector2 point;
        public Vector2 normal;
        public Vector2 centroid;
        public float distance;
        public float fraction;

        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance, float fraction, Vector2 centroid)
        {
            m_Collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
            this.fraction = fraction;
            this.centroid = centroid;
        }

        public Collider2D collider => m_Collider;

        public Rigidbody2D rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;

        public Transform transform
        {
            get
            {
                Rigidbody2D rb = rigidbody;
                if (rb != null)
                {
                    return rb.transform;
                }
                return m_Collider != null ? m_Collider.transform : null;
            }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.m_Collider != null;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;
        public Collider2D collider;
        public Collider2D otherCollider;
        public Rigidbody2D rigidbody;
        public Rigidbody2D otherRigidbody;
        public Vector2 relativeVelocity;
        public bool enabled;
    }

    /// <summary>
    /// Only rigidbody and transform are public here. Unity's Collision2D also exposes collider,
    /// otherCollider, relativeVelocity and contacts, which this stub keeps in internal fields.
    /// </summary>
    public class Collision2D
    {
        internal Collider2D m_Collider;
        internal Collider2D m_OtherCollider;
        internal Vector2 m_RelativeVelocity;
        internal ContactPoint2D[] m_Contacts;

        public Rigidbody2D rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;

        public Transform transform
        {
            get
            {
                Rigidbody2D rb = rigidbody;
                return rb != null ? rb.transform : (m_Collider != null ? m_Collider.transform : null);
            }
        }
    }
}
