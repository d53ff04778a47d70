using UnityEngine;

namespace dorvino.code.game.utils
{
	/// <summary>
	/// Extension methods related to getting info about collider from <see cref="UnityEngine.BoxCollider2D"/>
	/// </summary>
	public static class BoxColliderExtensions
    {
		/// <summary>
		/// Get the 4 corners of the box representing the collider boundries relative to its object.
		/// </summary>
		public static Vector2[] Points(this BoxCollider2D box)
		{
			// Corners run counter-clockwise from the bottom left, in the collider's local space
			// with the offset applied and no scale.
			var points = new Vector2[4];
			var width = box.size.x / 2;
			var height = box.size.y / 2;
			points[0] = box.offset + new Vector2(-width, -height);
			points[1] = box.offset + new Vector2(-width, height);
			points[2] = box.offset + new Vector2(width, height);
			points[3] = box.offset + new Vector2(width, -height);
			
			return points;
		}

		public static Vector2 Edge(this BoxCollider2D box, int edgeIndex, Vector2[] points)
		{
			var point1 = points[edgeIndex];
			// The modulo wraps the last corner back to the first, so point count and edge count
			// are equal.
			var point2 = points[(edgeIndex + 1) % points.Length];

			var edge = point2 - point1;

			return edge;
		}

		/// <summary>
		/// Gives back list of vectors (box sides).
		/// </summary>
		public static Vector2[] Edges(this BoxCollider2D box, Vector2[] points)
        {
			// Edge i runs from point i to point i+1.
			var edgesLen = points.Length;
			var edges = new Vector2[edgesLen];

			for (int edgeIndex = 0; edgeIndex < edgesLen; edgeIndex++)
			{
				edges[edgeIndex] = box.Edge(edgeIndex, points);
			}

			return edges;
		}
    }
}
