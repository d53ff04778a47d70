// Stand-in for Unity's 2D physics module (UnityEngine.Physics2D): queries answered from the enabled colliders of active objects with plain geometry; each frame bodies move by their velocity and trigger/collision enter/stay/exit messages are sent.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool queriesHitTriggers = true;
        public static bool queriesStartInColliders = true;

        private static readonly int[] ignoredLayers = new int[32];
        private static readonly HashSet<long> ignoredPairs = new HashSet<long>();
        private static readonly Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();
        private static bool ticking;
        private static int lastStepFrame = -1;

        static Physics2D()
        {
            EngineLoop.ResetHandlers += () =>
            {
                contacts.Clear();
                ignoredPairs.Clear();
                Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
                lastStepFrame = -1;
                queriesHitTriggers = true;
                queriesStartInColliders = true;
            };
        }

        private sealed class Contact
        {
            public Collider2D a;
            public Collider2D b;
            public bool trigger;
            public int frame;
        }

        internal static List<Collider2D> LiveColliders()
        {
            EnsureTicker();
            List<Collider2D> result = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c != null && c.enabled && c.gameObject.activeInHierarchy)
                {
                    result.Add(c);
                }
            }
            return result;
        }

        internal static List<Collider2D> Query(Func<Collider2D, bool> test, int layerMask)
        {
            List<Collider2D> result = new List<Collider2D>();
            foreach (Collider2D c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (c.isTrigger && !queriesHitTriggers)
                {
                    continue;
                }
                if (test(c))
                {
                    result.Add(c);
                }
            }
            return result;
        }

        internal static int Fill<T>(List<T> found, T[] results)
        {
            int n = Mathf.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++)
            {
                results[i] = found[i];
            }
            return n;
        }

        private static bool InDepth(Collider2D c, float minDepth, float maxDepth)
        {
            float z = c.transform.position.z;
            return z >= minDepth && z <= maxDepth;
        }

        // ---- overlap queries ----

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            List<Collider2D> all = Query(c => InDepth(c, minDepth, maxDepth) && c.OverlapPoint(point), layerMask);
            return all.Count > 0 ? all[0] : null;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            List<Collider2D> all = Query(c => InDepth(c, minDepth, maxDepth) && c.GetShape().OverlapsCircle(point, radius), layerMask);
            return all.Count > 0 ? all[0] : null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Query(c => InDepth(c, minDepth, maxDepth) && c.GetShape().OverlapsCircle(point, radius), layerMask).ToArray();
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Fill(Query(c => InDepth(c, minDepth, maxDepth) && c.GetShape().OverlapsCircle(point, radius), layerMask), results);
        }

        // ---- casts ----

        private static List<RaycastHit2D> Cast(Vector2 origin, float castRadius, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
        {
            Vector2 dir = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
            float max = distance < 0f ? float.PositiveInfinity : distance;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Query(c => InDepth(c, minDepth, maxDepth), layerMask))
            {
                Shape2D shape = c.GetShape();
                float d;
                Vector2 normal;
                Vector2 point;
                if (!shape.Cast(origin, dir, castRadius, max, out d, out normal, out point))
                {
                    continue;
                }
                if (d == 0f && !queriesStartInColliders)
                {
                    continue;
                }
                float fraction = float.IsInfinity(max) || max <= 0f ? 0f : d / max;
                hits.Add(new RaycastHit2D(c, point, normal, d, fraction, origin + dir * d));
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            List<RaycastHit2D> hits = Cast(origin, 0f, direction, distance, layerMask, minDepth, maxDepth);
            return hits.Count > 0 ? hits[0] : default(RaycastHit2D);
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Fill(Cast(origin, 0f, direction, distance, layerMask, minDepth, maxDepth), results);
        }

        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Fill(Cast(origin, radius, direction, distance, layerMask, minDepth, maxDepth), results);
        }

        // ---- collision matrix ----

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                ignoredLayers[layer1] |= 1 << layer2;
                ignoredLayers[layer2] |= 1 << layer1;
            }
            else
            {
                ignoredLayers[layer1] &= ~(1 << layer2);
                ignoredLayers[layer2] &= ~(1 << layer1);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return (ignoredLayers[layer1] & (1 << layer2)) != 0;
        }

        private static long PairKey(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID();
            int y = b.GetInstanceID();
            return x < y ? ((long)x << 32) ^ (uint)y : ((long)y << 32) ^ (uint)x;
        }

        /// <summary>
        /// Nothing in this stub adds to ignoredPairs, so this returns false for any pair. Unity has
        /// Physics2D.IgnoreCollision to set a pair, which this stub lacks.
        /// </summary>
        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            return ignoredPairs.Contains(PairKey(collider1, collider2));
        }

        // ---- the frame step: move bodies, then report contacts ----

        internal static void EnsureTicker()
        {
            if (!ticking)
            {
                ticking = true;
                EngineLoop.AddTicker(Step);
            }
        }

        /// <summary>
        /// The step runs once per frame with Time.deltaTime, not on Unity's fixed timestep.
        /// Overlapping colliders are never separated as they are in Unity; a contact only produces
        /// enter, stay and exit messages.
        /// </summary>
        internal static void Step()
        {
            if (lastStepFrame == Time.frameCount)
            {
                return;
            }
            lastStepFrame = Time.frameCount;
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (rb != null)
                {
                    rb.Step(Time.deltaTime);
                }
            }
            List<Collider2D> live = LiveColliders();
            int n = live.Count;
            Rigidbody2D[] bodies = new Rigidbody2D[n];
            Shape2D[] shapes = new Shape2D[n];
            Vector2[] mins = new Vector2[n];
            Vector2[] maxs = new Vector2[n];
            for (int i = 0; i < n; i++)
            {
                bodies[i] = live[i].attachedRigidbody;
                shapes[i] = live[i].GetShape();
                mins[i] = shapes[i].Min;
                maxs[i] = shapes[i].Max;
            }
            int frame = Time.frameCount;
            for (int i = 0; i < n; i++)
            {
                Rigidbody2D ra = bodies[i];
                if (ra == null || !ra.simulated)
                {
                    continue;
                }
                Collider2D a = live[i];
                for (int j = 0; j < n; j++)
                {
                    Rigidbody2D rbb = bodies[j];
                    if (j == i || (rbb != null && j < i) || ra == rbb)
                    {
                        continue;
                    }
                    if (rbb != null && !rbb.simulated)
                    {
                        continue;
                    }
                    if (mins[i].x > maxs[j].x || mins[j].x > maxs[i].x || mins[i].y > maxs[j].y || mins[j].y > maxs[i].y)
                    {
                        continue;
                    }
                    Collider2D b = live[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && ra.bodyType != RigidbodyType2D.Dynamic && (rbb == null || rbb.bodyType != RigidbodyType2D.Dynamic))
                    {
                        continue;
                    }
                    if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer) || GetIgnoreCollision(a, b))
                    {
                        continue;
                    }
                    if (!shapes[i].Overlaps(shapes[j]))
                    {
                        continue;
                    }
                    long key = PairKey(a, b);
                    Contact c;
                    if (contacts.TryGetValue(key, out c))
                    {
                        c.frame = frame;
                        Send(c, "Stay");
                    }
                    else
                    {
                        c = new Contact { a = a, b = b, trigger = trigger, frame = frame };
                        contacts[key] = c;
                        Send(c, "Enter");
                    }
                }
            }
            List<long> ended = new List<long>();
            foreach (KeyValuePair<long, Contact> pair in contacts)
            {
                if (pair.Value.frame != frame)
                {
                    ended.Add(pair.Key);
                }
            }
            foreach (long key in ended)
            {
                Contact c = contacts[key];
                contacts.Remove(key);
                if (c.a != null && c.b != null)
                {
                    Send(c, "Exit");
                }
            }
        }

        private static void Send(Contact c, string phase)
        {
            if (c.trigger)
            {
                SendTo(c.a, "OnTrigger" + phase + "2D", c.b);
                SendTo(c.b, "OnTrigger" + phase + "2D", c.a);
            }
            else
            {
                SendTo(c.a, "OnCollision" + phase + "2D", MakeCollision(c.b, c.a));
                SendTo(c.b, "OnCollision" + phase + "2D", MakeCollision(c.a, c.b));
            }
        }

        /// <summary>
        /// Each message gets a single contact point: the point on self closest to the other
        /// collider's bounds centre, with a normal toward self's centre. Unity computes contact
        /// points from the actual collision, and there can be more than one.
        /// </summary>
        private static Collision2D MakeCollision(Collider2D other, Collider2D self)
        {
            Collision2D col = new Collision2D();
            col.m_Collider = other;
            col.m_OtherCollider = self;
            Rigidbody2D ro = other.attachedRigidbody;
            Rigidbody2D rs = self.attachedRigidbody;
            col.m_RelativeVelocity = (ro != null ? ro.velocity : Vector2.zero) - (rs != null ? rs.velocity : Vector2.zero);
            Vector2 p = self.ClosestPoint(other.bounds.center);
            ContactPoint2D cp = new ContactPoint2D();
            cp.point = p;
            cp.normal = ((Vector2)self.bounds.center - p).normalized;
            cp.collider = other;
            cp.otherCollider = self;
            cp.rigidbody = ro;
            cp.otherRigidbody = rs;
            cp.relativeVelocity = col.m_RelativeVelocity;
            cp.enabled = true;
            col.m_Contacts = new[] { cp };
            return col;
        }

        private static void SendTo(Collider2D self, string message, object arg)
        {
            if (self == null)
            {
                return;
            }
            GameObject go = self.gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != go)
            {
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
