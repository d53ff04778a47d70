using UnityEngine;

namespace dorvino.code.game.utils
{
    /// <summary>
    /// Extension methods related to getting info about collider from <see cref="UnityEngine.PolygonCollider2D"/>
    /// </summary>
    public static class PolygonColliderExtensions
    {
        /// <summary>
        /// Gives back list of vectors (polygon sides) of the given points, such as the scaled
        /// poly.points; edge i runs from point i to point i+1.
        /// </summary>
        public static Vector2[] Edges(this PolygonCollider2D poly, Vector2[] points)
        {
            var edges = new Vector2[points.Length];

            for (int edgeIndex = 0; edgeIndex < points.Length; edgeIndex++)
            {
                edges[edgeIndex] = points[(edgeIndex + 1) % points.Length] - points[edgeIndex];
            }

            return edges;
        }

        /// <summary>
        /// Average of the points plus the collider offset, relative to its object.
        /// </summary>
        public static Vector2 Center(this PolygonCollider2D poly)
        {
            var points = poly.points;
            var sum = Vector2.zero;

            for (int i = 0; i < points.Length; i++)
            {
                sum += points[i];
            }

            return poly.offset + (points.Length > 0 ? sum / points.Length : Vector2.zero);
        }
    }
}
