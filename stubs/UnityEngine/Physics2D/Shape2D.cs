// Stand-in for Unity's 2D physics module: the plain geometry behind the collider queries (closed loops, open chains, a skin radius).
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class Shape2D
    {
        private readonly List<Vector2[]> loops = new List<Vector2[]>();
        private readonly List<Vector2[]> chains = new List<Vector2[]>();
        private float radius;

        public static Shape2D Circle(Vector2 center, float radius)
        {
            Shape2D s = new Shape2D();
            s.chains.Add(new[] { center });
            s.radius = radius;
            return s;
        }

        public static Shape2D Polygon(Vector2[] points, float radius)
        {
            Shape2D s = new Shape2D();
            if (points.Length >= 3)
            {
                s.loops.Add(points);
            }
            else
            {
                s.chains.Add(points);
            }
            s.radius = radius;
            return s;
        }

        public static Shape2D Paths(List<Vector2[]> paths)
        {
            Shape2D s = new Shape2D();
            foreach (Vector2[] p in paths)
            {
                if (p.Length >= 3)
                {
                    s.loops.Add(p);
                }
                else if (p.Length > 0)
                {
                    s.chains.Add(p);
                }
            }
            return s;
        }

        private IEnumerable<Vector2[]> Segments()
        {
            foreach (Vector2[] loop in loops)
            {
                for (int i = 0; i < loop.Length; i++)
                {
                    yield return new[] { loop[i], loop[(i + 1) % loop.Length] };
                }
            }
            foreach (Vector2[] chain in chains)
            {
                if (chain.Length == 1)
                {
                    yield return new[] { chain[0], chain[0] };
                }
                for (int i = 0; i + 1 < chain.Length; i++)
                {
                    yield return new[] { chain[i], chain[i + 1] };
                }
            }
        }

        private IEnumerable<Vector2> Vertices()
        {
            foreach (Vector2[] loop in loops)
            {
                foreach (Vector2 v in loop)
                {
                    yield return v;
                }
            }
            foreach (Vector2[] chain in chains)
            {
                foreach (Vector2 v in chain)
                {
                    yield return v;
                }
            }
        }

        public Vector2 Min
        {
            get
            {
                Vector2 m = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
                foreach (Vector2 v in Vertices())
                {
                    m = Vector2.Min(m, v);
                }
                return m - new Vector2(radius, radius);
            }
        }

        public Vector2 Max
        {
            get
            {
                Vector2 m = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
                foreach (Vector2 v in Vertices())
                {
                    m = Vector2.Max(m, v);
                }
                return m + new Vector2(radius, radius);
            }
        }

        private bool InsideArea(Vector2 p)
        {
            bool inside = false;
            foreach (Vector2[] loop in loops)
            {
                for (int i = 0, j = loop.Length - 1; i < loop.Length; j = i++)
                {
                    if ((loop[i].y > p.y) != (loop[j].y > p.y) && p.x < (loop[j].x - loop[i].x) * (p.y - loop[i].y) / (loop[j].y - loop[i].y) + loop[i].x)
                    {
                        inside = !inside;
                    }
                }
            }
            return inside;
        }

        private static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len = ab.sqrMagnitude;
            if (len <= 0f)
            {
                return a;
            }
            float t = Mathf.Clamp01(Vector2.Dot(p - a, ab) / len);
            return a + ab * t;
        }

        private Vector2 ClosestOnBoundary(Vector2 p, out float distance)
        {
            distance = float.PositiveInfinity;
            Vector2 best = p;
            foreach (Vector2[] s in Segments())
            {
                Vector2 c = ClosestOnSegment(p, s[0], s[1]);
                float d = Vector2.Distance(p, c);
                if (d < distance)
                {
                    distance = d;
                    best = c;
                }
            }
            return best;
        }

        public bool Contains(Vector2 p)
        {
            return Contains(p, 0f);
        }

        private bool Contains(Vector2 p, float extra)
        {
            if (InsideArea(p))
            {
                return true;
            }
            float d;
            ClosestOnBoundary(p, out d);
            return d <= radius + extra;
        }

        public Vector2 ClosestPoint(Vector2 p)
        {
            if (Contains(p))
            {
                return p;
            }
            float d;
            Vector2 c = ClosestOnBoundary(p, out d);
            return d > 0f ? c + (p - c) / d * radius : c;
        }

        private static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }

        private static bool SegmentsIntersect(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            Vector2 r = b - a;
            Vector2 s = d - c;
            float denom = Cross(r, s);
            if (Mathf.Abs(denom) < 1e-9f)
            {
                return false;
            }
            float t = Cross(c - a, s) / denom;
            float u = Cross(c - a, r) / denom;
            return t >= 0f && t <= 1f && u >= 0f && u <= 1f;
        }

        private static float SegmentDistance(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            if (SegmentsIntersect(a, b, c, d))
            {
                return 0f;
            }
            float m = Vector2.Distance(a, ClosestOnSegment(a, c, d));
            m = Mathf.Min(m, Vector2.Distance(b, ClosestOnSegment(b, c, d)));
            m = Mathf.Min(m, Vector2.Distance(c, ClosestOnSegment(c, a, b)));
            m = Mathf.Min(m, Vector2.Distance(d, ClosestOnSegment(d, a, b)));
            return m;
        }

        public bool Overlaps(Shape2D other)
        {
            return Overlaps(other, 0f);
        }

        public bool OverlapsCircle(Vector2 center, float r)
        {
            return Contains(center, r);
        }

        private bool Overlaps(Shape2D other, float extra)
        {
            float reach = radius + other.radius + extra;
            foreach (Vector2[] s in Segments())
            {
                foreach (Vector2[] o in other.Segments())
                {
                    if (SegmentDistance(s[0], s[1], o[0], o[1]) <= reach)
                    {
                        return true;
                    }
                }
            }
            foreach (Vector2 v in Vertices())
            {
                if (other.InsideArea(v))
                {
                    return true;
                }
            }
            foreach (Vector2 v in other.Vertices())
            {
                if (InsideArea(v))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool RaySegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b, out float t)
        {
            t = 0f;
            Vector2 s = b - a;
            float denom = Cross(d, s);
            if (Mathf.Abs(denom) < 1e-9f)
            {
                return false;
            }
            t = Cross(a - o, s) / denom;
            float u = Cross(a - o, d) / denom;
            return t >= 0f && u >= 0f && u <= 1f;
        }

        private static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, out float t)
        {
            t = 0f;
            Vector2 m = o - c;
            float b = Vector2.Dot(m, d);
            float cc = Vector2.Dot(m, m) - r * r;
            float disc = b * b - cc;
            if (r <= 0f || disc < 0f)
            {
                return false;
            }
            t = -b - Mathf.Sqrt(disc);
            return t >= 0f;
        }

        // Sweeps a circle of radius castRadius from origin along the unit direction dir; answers the first touch.
        public bool Cast(Vector2 origin, Vector2 dir, float castRadius, float maxDistance, out float distance, out Vector2 normal, out Vector2 point)
        {
            distance = 0f;
            normal = -dir;
            point = origin;
            float r = radius + castRadius;
            if (Contains(origin, castRadius))
            {
                point = ClosestPoint(origin);
                return true;
            }
            if (dir == Vector2.zero)
            {
                return false;
            }
            float best = float.PositiveInfinity;
            Vector2 bestNormal = Vector2.zero;
            foreach (Vector2[] s in Segments())
            {
                float t;
                Vector2 edge = s[1] - s[0];
                if (edge.sqrMagnitude > 0f)
                {
                    Vector2 n = new Vector2(edge.y, -edge.x).normalized;
                    if (Vector2.Dot(n, dir) > 0f)
                    {
                        n = -n;
                    }
                    if (RaySegment(origin, dir, s[0] + n * r, s[1] + n * r, out t) && t < best)
                    {
                        best = t;
                        bestNormal = n;
                    }
                }
                for (int i = 0; i < 2; i++)
                {
                    if (r > 0f && RayCircle(origin, dir, s[i], r, out t) && t < best)
                    {
                        best = t;
                        bestNormal = (origin + dir * t - s[i]).normalized;
                    }
                }
            }
            if (best > maxDistance || float.IsPositiveInfinity(best))
            {
                return false;
            }
            distance = best;
            normal = bestNormal;
            point = origin + dir * best - bestNormal * castRadius;
            return true;
        }
    }
}
