/*
 * Stateless 2D geometry, isometric distance, easing, random and short-ID helpers. The isometric
 * variants weight the vertical part of an offset by Constants.Isometric.IsometricVerticalRatio, so
 * vertical gaps do not count the same as horizontal ones. PointToLineSegment feeds both
 * segment-distance methods, and linesIntersect falls back to Collinear when the segments are
 * parallel. Angles are mixed: GetAngleInDegrees returns degrees, while GetArcPoint takes radians.
 * GetUniqueShortGUID and GetGuidFromShortString turn a Guid into a 22-character Base64 text and
 * back.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace dorvino.code.game.utils
{
    public class DorvinoMath
    {
        /// <summary>
        /// Gives the direction from a to b, counterclockwise from +x, between -180 and 180;
        /// a=(0,0), b=(0,1) gives 90.
        /// </summary>
        public static float GetAngleInDegrees(Vector2 a, Vector2 b)
        {
            var dir = b - a;
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            return angle;
        }

        /// <summary>
        /// angle is in radians, so a value from GetAngleInDegrees needs Mathf.Deg2Rad first; angle
        /// 0 with radius 2 gives origin + (2,0).
        /// </summary>
        public static Vector2 GetArcPoint(Vector2 origin, float angle, float radius)
        {
            var p = origin;
            p.x += radius * Mathf.Cos(angle);
            p.y += radius * Mathf.Sin(angle);

            return p;
        }

        public static float IsometricDistanceHack(Vector2 a, Vector2 b)
        {
            return IsometricDistanceHack(a, b, Constants.Isometric.IsometricVerticalRatio);
        }

        /// <summary>
        /// With a ratio of 0.5, a vertical gap of 1 counts as 2 while a horizontal gap of 1 stays
        /// 1; a zero ratio makes the result infinite.
        /// </summary>
        public static float IsometricDistanceHack(Vector2 a, Vector2 b, float isometricVerticalRatio)
        {
            var diff = b - a;

            // isometric 45 deg - height is only 0.7 of width
            diff.y = diff.y / isometricVerticalRatio;
            return diff.magnitude;
        }

        //For a given Point calculate the vector from it to the closest Point on a LineSegment
        public static Vector2 PointToLineSegment(Vector2 Point, Vector2 SegmentStart, Vector2 SegmentEnd, bool segmentClamp = true)
        {
            Vector2 direction = Point - SegmentStart;
            Vector2 segmentDirection = SegmentEnd - SegmentStart;
            // This is the squared length, which is what the projection divides by; for a
            // zero-length segment it is zero and segmentFraction is not a finite number.
            float segmentMagnitude = (segmentDirection.x * segmentDirection.x + segmentDirection.y * segmentDirection.y);

            // segmentFraction is the position along the segment, 0 at SegmentStart and 1 at SegmentEnd. For
            // segment (0,0)-(2,0) and point (1,1), segmentFraction is 0.5 and the result is (0,-1).
            float segmentFraction = (direction.x * segmentDirection.x + direction.y * segmentDirection.y) / segmentMagnitude;

            // Unclamped, the result measures to the infinite line instead: point (3,1) on segment
            // (0,0)-(2,0) has fraction 1.5 and gives (0,-1), but clamped gives (-1,-1).
            if (segmentClamp)
            {
                // Force P on the closest possible point on the segment
                if (segmentFraction < 0)
                {
                    segmentFraction = 0;
                }
                else if (segmentFraction > 1)
                {
                    segmentFraction = 1;
                }
            }

            Vector2 newPoint = SegmentStart + segmentDirection * segmentFraction;

            return newPoint - Point;
        }

        /// <summary>
        /// The closest point is found in unscaled coordinates, and only the resulting offset gets
        /// the isometric vertical scaling.
        /// </summary>
        public static float IsometricPointToLineSegmentHack(Vector2 Point, Vector2 SegmentStart, Vector2 SegmentEnd, bool segmentClamp = true)
        {
            var direction = PointToLineSegment(Point, SegmentStart, SegmentEnd, segmentClamp);

            direction.y = direction.y / Constants.Isometric.IsometricVerticalRatio;
            return direction.magnitude;
        }

        public static float DistancePointToLineSegment(Vector2 Point, Vector2 SegmentStart, Vector2 SegmentEnd, bool segmentClamp = true)
        {
            return PointToLineSegment(Point, SegmentStart, SegmentEnd, segmentClamp).magnitude;
        }

        public static Vector2 MidPoint(Vector2 a, Vector2 b)
        {
            return new Vector2((a.x + b.x) / 2, (a.y + b.y) / 2);
        }

        /// <summary>
        /// True when the two partial distances add up to the whole, meaning PointToBeChecked lies
        /// on the segment; (0,0),(1,0),(2,0) gives 1+1=2, true, and (0,0),(3,0),(2,0) gives 3+1,
        /// false. Mathf.Approximately absorbs rounding error.
        /// </summary>
        public static bool Collinear(Vector2 StartPoint, Vector2 PointToBeChecked, Vector2 EndPoint)
        {
            return Mathf.Approximately(Vector2.Distance(StartPoint, PointToBeChecked) + Vector2.Distance(PointToBeChecked, EndPoint), Vector2.Distance(StartPoint, EndPoint));
        }

        public static bool linesIntersect(Vector2 Point0, Vector2 Point1, Vector2 Point2, Vector2 Point3)
        {
            float a, b;
            float denom = (Point1.x - Point0.x) * (Point3.y - Point2.y) - (Point1.y - Point0.y) * (Point3.x - Point2.x);
            bool collinear;
            // denom is the cross product of the two directions; zero means parallel, and then the
            // segments count as intersecting only if an endpoint of one lies on the other.
            if (denom == 0)
            {
                collinear = (Collinear(Point0, Point2, Point1) || Collinear(Point0, Point3, Point1) || Collinear(Point2, Point0, Point3) || Collinear(Point2, Point1, Point3));
                return collinear;
            }

            // s_num/denom and t_num/denom place the crossing along each segment; instead of
            // dividing, each numerator is compared with 0 and with denom, with the comparisons
            // flipped when denom is negative. For (0,0)-(2,2) against (0,2)-(2,0), denom is -8 and
            // both numerators are -4, so both ratios are 0.5 and the result is true.
            bool denomPositive = denom > 0;
            a = Point0.x - Point2.x;
            b = Point0.y - Point2.y;
            float s_num = (Point1.x - Point0.x) * b - (Point1.y - Point0.y) * a;
            if ((s_num < 0) == denomPositive)
            {
                return false;
            }

            float t_num = (Point3.x - Point2.x) * b - (Point3.y - Point2.y) * a;
            if ((t_num < 0) == denomPositive)
            {
                return false;
            }

            if (((s_num > denom) == denomPositive) || ((t_num > denom) == denomPositive))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns where the infinite lines through the two pairs cross, without checking that this
        /// lies on either segment; (0,0),(2,2),(0,2),(2,0) gives Slope1 -8 and the point (1,1).
        /// Parallel lines make Slope1 zero and the division non-finite.
        /// </summary>
        public static Vector2 PointOfIntersection(Vector2 Point1, Vector2 Point2, Vector2 Point3, Vector2 Point4)
        {
            Vector2 IntersectionPoint = Vector2.zero;
            float Slope1 = (Point1.x - Point2.x) * (Point3.y - Point4.y) - (Point1.y - Point2.y) * (Point3.x - Point4.x);
            IntersectionPoint.x =
                ((Point1.x * Point2.y - Point1.y * Point2.x) * (Point3.x - Point4.x) - (Point1.x - Point2.x) * (Point3.x * Point4.y - Point3.y * Point4.x)) / (Slope1);

            IntersectionPoint.y =
                ((Point1.x * Point2.y - Point1.y * Point2.x) * (Point3.y - Point4.y) - (Point1.y - Point2.y) * (Point3.x * Point4.y - Point3.y * Point4.x)) / (Slope1);

            return IntersectionPoint;
        }

        /// <summary>
        /// The result is the signed angle plus 180, wrapped: a signed angle of 0 gives 180, 90
        /// gives 270, -90 gives 90. Mathf.Sign returns 1 for zero, so parallel vectors take the
        /// positive sign.
        /// </summary>
        public static float SignedAngleBetween(Vector3 a, Vector3 b, Vector3 n)
        {
            // angle in [0,180]
            float angle = Vector3.Angle(a, b);
            float sign = Mathf.Sign(Vector3.Dot(n, Vector3.Cross(a, b)));

            // angle in [-179,180]
            float signed_angle = angle * sign;

            // angle in [0,360]
            float angle360 = (signed_angle + 180) % 360;

            return angle360;
        }

        /// <summary>
        /// The integer Range excludes 2, so the pick is 0 or 1, mapped to -1 or +1.
        /// </summary>
        public static int RandomSign()
        {
            return Random.Range(0, 2) * 2 - 1;
        }

        /// <summary>
        /// Same mapping with the caller's generator, so results follow its seed.
        /// </summary>
        public static int RandomSign(System.Random randomGenerator)
        {
            return randomGenerator.Next(0, 2) * 2 - 1;
        }

        /// <summary>
        /// NextDouble lies in [0,1), so the result runs from a up to but not including b; a=2, b=4
        /// with 0.5 drawn gives 3.
        /// </summary>
        public static float RandomRange(double a, double b, System.Random randomGenerator)
        {
            return (float)(a + (randomGenerator.NextDouble() * (b - a)));
        }

        /// <summary>
        /// For t in 0..1, rises fast and flattens near 1; t=0.5 gives about 0.707, while LerpCos
        /// below gives about 0.293.
        /// </summary>
        public static float LerpSin(float t)
        {
            // maybe can be more performant
            return Mathf.Sin(t * Mathf.PI * 0.5f);
        }

        // this is complement of a sinus
        public static float LerpCos(float t)
        {
            // maybe can be more performant
            return 1 - Mathf.Cos(t * Mathf.PI * 0.5f);
        }

        /// <summary>
        /// A fifth power, starting very slowly: t=0.5 gives 0.03125.
        /// </summary>
        public static float LerpExp(float t)
        {
            return Mathf.Pow(t, 5);
        }

        // also can be useful in some cases, when we want to smorsh extreme values of t
        public static float LerpSmoothstep(float t)
        {
            // t=0.5 gives 0.5 and t=0.25 gives 0.15625, so the ends are flattened.
            return t * t * (3f - 2f * t);
        }

        /// <summary>
        /// Rotation uses angle alone, while position uses angle plus angleCorrection, both in
        /// degrees; angle 0, correction 90, distance 2 places the item at (0,2) with no rotation.
        /// </summary>
        public static void RotateAndPlaceOnCircle(GameObject item, float angle, float angleCorrection, float distance)
        {
            item.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
            angle += angleCorrection;
            angle *= Mathf.Deg2Rad;

            var p = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            item.transform.localPosition = p.normalized * distance;
        }

        public static float GetIsometricRadius(float radius, Vector2 dir)
        {
            // isometric correction
            var isometricRadius = radius;
            // With unit dir, horizontal keeps radius and vertical gives radius times the ratio;
            // radius 10, ratio 0.5, dir (0,1) gives 5. dir is not normalized, so its length scales
            // the cut.
            isometricRadius -= radius * Mathf.Abs(dir.y) * (1.0f - Constants.Isometric.IsometricVerticalRatio);
            return isometricRadius;
        }

        public static Vector2 RandomOnUnitCircle2(float radius)
        {
            // Normalize turns a vector too short to normalize into zero, so a zero sample leaves
            // the result at the origin.
            var dir = Random.insideUnitCircle;
            dir.Normalize();
            dir *= radius;
            return dir;
        }

        public static string GetUniqueShortGUID()
        {
            Guid guid = Guid.NewGuid();
            // 16 bytes become 24 Base64 characters ending in "=="; swapping + and / makes the text
            // fit paths and URLs, and dropping the padding leaves 22.
            string encoded = Convert.ToBase64String(guid.ToByteArray());
            encoded = encoded.Replace('+', '-').Replace('/', '_');
            return encoded.Substring(0, encoded.Length - 2); // cut 2 '==' ending
        }

        public static Guid GetGuidFromShortString(string str)
        {
            // Restores the Base64 characters and padding; text that does not decode to 16 bytes
            // throws.
            str = str.Replace('_', '/').Replace('-', '+');
            byte[] data = Convert.FromBase64String(str + "==");
            Guid guid = new Guid(data);
            return guid;
        }
    }
}
