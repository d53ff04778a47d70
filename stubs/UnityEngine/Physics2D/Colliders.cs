// Stand-in for Unity's 2D physics module (UnityEngine Collider2D family, Rigidbody2D, RaycastHit2D, Ray2D, Collision2D, ContactFilter2D): world shapes from the transform, velocity moved each frame, no forces.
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

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public enum RigidbodyInterpolation2D
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2
    }

    public enum CollisionDetectionMode2D
    {
        Discrete = 0,
        Continuous = 1
    }

    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
        public float bounciness;
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public bool simulated = true;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public RigidbodyConstraints2D constraints;
        public RigidbodyInterpolation2D interpolation;
        public CollisionDetectionMode2D collisionDetectionMode;
        public float gravityScale = 1f;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool freezeRotation;
        public bool useFullKinematicContacts;
        public PhysicsMaterial2D sharedMaterial;

        private bool m_Sleeping;

        public Rigidbody2D()
        {
            Physics2D.EnsureTicker();
        }

        public bool isKinematic
        {
            get => bodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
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

        public void MovePosition(Vector2 position)
        {
            this.position = position;
        }

        public void MoveRotation(float angle)
        {
            rotation = angle;
        }

        public void AddForce(Vector2 force)
        {
            AddForce(force, ForceMode2D.Force);
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic || mass <= 0f)
            {
                return;
            }
            velocity += mode == ForceMode2D.Impulse ? force / mass : force * Time.fixedDeltaTime / mass;
            m_Sleeping = false;
        }

        public bool IsSleeping()
        {
            return m_Sleeping;
        }

        public bool IsAwake()
        {
            return !m_Sleeping;
        }

        public void Sleep()
        {
            m_Sleeping = true;
        }

        public void WakeUp()
        {
            m_Sleeping = false;
        }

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
        public bool usedByEffector;
        public bool usedByComposite;
        public float density = 1f;
        public PhysicsMaterial2D sharedMaterial;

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

        public int shapeCount => 1;

        internal abstract Shape2D GetShape();

        public bool OverlapPoint(Vector2 point)
        {
            return GetShape().Contains(point);
        }

        public Vector2 ClosestPoint(Vector2 position)
        {
            return GetShape().ClosestPoint(position);
        }

        public bool IsTouching(Collider2D collider)
        {
            return collider != null && collider != this && GetShape().Overlaps(collider.GetShape());
        }

        public bool IsTouchingLayers()
        {
            return IsTouchingLayers(Physics2D.AllLayers);
        }

        public bool IsTouchingLayers(int layerMask)
        {
            foreach (Collider2D c in Physics2D.LiveColliders())
            {
                if (c != this && (layerMask & (1 << c.gameObject.layer)) != 0 && IsTouching(c))
                {
                    return true;
                }
            }
            return false;
        }

        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            Shape2D shape = GetShape();
            return Physics2D.Fill(Physics2D.Query(c => c != this && contactFilter.Accepts(c) && shape.Overlaps(c.GetShape()), Physics2D.AllLayers), results);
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
        public bool autoTiling;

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

    public sealed class PolygonCollider2D : Collider2D
    {
        private readonly List<Vector2[]> m_Paths = new List<Vector2[]>
        {
            new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }
        };

        public bool autoTiling;

        public Vector2[] points
        {
            get => (Vector2[])m_Paths[0].Clone();
            set
            {
                m_Paths[0] = value != null ? (Vector2[])value.Clone() : new Vector2[0];
            }
        }

        public int pathCount
        {
            get => m_Paths.Count;
            set
            {
                while (m_Paths.Count < Mathf.Max(1, value))
                {
                    m_Paths.Add(new Vector2[0]);
                }
                while (m_Paths.Count > Mathf.Max(1, value))
                {
                    m_Paths.RemoveAt(m_Paths.Count - 1);
                }
            }
        }

        public int GetTotalPointCount()
        {
            int n = 0;
            foreach (Vector2[] p in m_Paths)
            {
                n += p.Length;
            }
            return n;
        }

        public Vector2[] GetPath(int index)
        {
            return (Vector2[])m_Paths[index].Clone();
        }

        public void SetPath(int index, Vector2[] points)
        {
            if (index >= m_Paths.Count)
            {
                pathCount = index + 1;
            }
            m_Paths[index] = (Vector2[])points.Clone();
        }

        public void CreatePrimitive(int sides)
        {
            CreatePrimitive(sides, Vector2.one, Vector2.zero);
        }

        public void CreatePrimitive(int sides, Vector2 scale)
        {
            CreatePrimitive(sides, scale, Vector2.zero);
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

        public Vector2 GetPoint(float distance)
        {
            return m_Origin + m_Direction * distance;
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
        public float separation;
        public Collider2D collider;
        public Collider2D otherCollider;
        public Rigidbody2D rigidbody;
        public Rigidbody2D otherRigidbody;
        public Vector2 relativeVelocity;
        public bool enabled;
    }

    public class Collision2D
    {
        internal Collider2D m_Collider;
        internal Collider2D m_OtherCollider;
        internal Vector2 m_RelativeVelocity;
        internal ContactPoint2D[] m_Contacts;

        public Collider2D collider => m_Collider;

        public Collider2D otherCollider => m_OtherCollider;

        public Rigidbody2D rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;

        public Rigidbody2D otherRigidbody => m_OtherCollider != null ? m_OtherCollider.attachedRigidbody : null;

        public Transform transform
        {
            get
            {
                Rigidbody2D rb = rigidbody;
                return rb != null ? rb.transform : (m_Collider != null ? m_Collider.transform : null);
            }
        }

        public GameObject gameObject
        {
            get
            {
                Transform t = transform;
                return t != null ? t.gameObject : null;
            }
        }

        public Vector2 relativeVelocity => m_RelativeVelocity;

        public bool enabled => true;

        public ContactPoint2D[] contacts => m_Contacts ?? new ContactPoint2D[0];

        public int contactCount => contacts.Length;

        public ContactPoint2D GetContact(int index)
        {
            return contacts[index];
        }

        public int GetContacts(ContactPoint2D[] contacts)
        {
            ContactPoint2D[] c = this.contacts;
            int n = Mathf.Min(c.Length, contacts.Length);
            Array.Copy(c, contacts, n);
            return n;
        }
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public bool useDepth;
        public bool useOutsideDepth;
        public bool useNormalAngle;
        public bool useOutsideNormalAngle;
        public LayerMask layerMask;
        public float minDepth;
        public float maxDepth;
        public float minNormalAngle;
        public float maxNormalAngle;

        public ContactFilter2D NoFilter()
        {
            useTriggers = true;
            useLayerMask = false;
            layerMask = Physics2D.AllLayers;
            useDepth = false;
            minDepth = float.NegativeInfinity;
            maxDepth = float.PositiveInfinity;
            return this;
        }

        public void SetLayerMask(LayerMask layerMask)
        {
            this.layerMask = layerMask;
            useLayerMask = true;
        }

        public void ClearLayerMask()
        {
            useLayerMask = false;
        }

        public void SetDepth(float minDepth, float maxDepth)
        {
            this.minDepth = minDepth;
            this.maxDepth = maxDepth;
            useDepth = true;
        }

        public void ClearDepth()
        {
            useDepth = false;
        }

        public bool IsFilteringTrigger(Collider2D collider)
        {
            return !useTriggers && collider.isTrigger;
        }

        public bool IsFilteringLayerMask(GameObject obj)
        {
            return useLayerMask && (layerMask.value & (1 << obj.layer)) == 0;
        }

        internal bool Accepts(Collider2D c)
        {
            if (IsFilteringTrigger(c) || IsFilteringLayerMask(c.gameObject))
            {
                return false;
            }
            if (useDepth)
            {
                float z = c.transform.position.z;
                bool inside = z >= minDepth && z <= maxDepth;
                return useOutsideDepth ? !inside : inside;
            }
            return true;
        }
    }
}
