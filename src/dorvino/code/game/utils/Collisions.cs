using System;
using System.Collections.Generic;
using UnityEngine;

namespace dorvino.code.game.utils
{
	/// <summary>
    /// Collections of utils for calculating and perfoming collisions.
    /// </summary>
	public static class Collisions
	{
		/// <summary>
		/// Keyed by instance id and never refreshed or cleared, so later changes to a collider's
		/// size, offset or scale are not seen.
		/// </summary>
		private static Dictionary<int, ColliderData> cachedCollidersData = new Dictionary<int, ColliderData>();

		/// <summary>
		/// Get <see cref="ColliderData"/> from a 2D collider. 
		/// </summary>
		/// <remarks> ColliderData caches all the necessary computed data for collision checks, so that we don't compute it on every frame
		/// Usually we want to get this info at the beginning or once every some frames.</remarks>
		/// <param name="collider">The 2D collider we want collider data of.</param>
		/// <returns>(optional) <see cref="ColliderData"/> if the collider is supported. Nothing is returned is the 2D collider is unsupported.</returns>
		public static ColliderData? GetColliderDataFromCollider2D(Collider2D collider)
		{
			var colliderData = GetDataFromCache(collider);
			return colliderData;
		}

		/// <summary>
		/// Checks if 2 colliders intersect or will intersect.
		/// </summary>
		/// <param name="colliderDataA">2D collider data of collider A.</param>
		/// <param name="colliderAPos">Collider A position.</param>
		/// <param name="colliderDataB">2D collider data of collider B.</param>
		/// <param name="colliderBPos">Collider B position.</param>
		/// <param name="velocityA">Velocity of collider A.</param>
		/// <returns>Collision results.</returns>
        public static CollisionResult CheckCollision(ColliderData colliderDataA, Vector2 colliderAPos, ColliderData colliderDataB, Vector2 colliderBPos, Vector2 velocityA)
		{
			// Both start true and each separating axis sets one to false; the test passes only if
			// no axis separates the shapes.
			CollisionResult result = new CollisionResult
			{
				Intersecting = true,
				WillIntersect = true
			};

			int edgeCountA = colliderDataA.Edges.Length;
			int edgeCountB = colliderDataB.Edges.Length;

			// The smallest overlap found over all axes gives the push-out distance.
			float minIntervalDistance = float.PositiveInfinity;
			Vector2 translationAxis = new Vector2();
			Vector2 edge;

			// Loop through all the edges of both polygons
			for (int edgeIndex = 0; edgeIndex < edgeCountA + edgeCountB; edgeIndex++)
			{
				if (edgeIndex < edgeCountA)
				{
					edge = colliderDataA.Edges[edgeIndex];
				}
				else
				{
					edge = colliderDataB.Edges[edgeIndex - edgeCountA];
				}

				// ===== 1. Find if the polygons are currently intersecting =====

				// Find the axis perpendicular to the current edge
				Vector2 axis = new Vector2(-edge.y, edge.x).normalized;

				// Find the projection of the polygon on the current axis
				float minA = 0; float minB = 0; float maxA = 0; float maxB = 0;
				Project(colliderDataA, colliderAPos, axis, ref minA, ref maxA);
				Project(colliderDataB, colliderBPos, axis, ref minB, ref maxB);

				// Check if the polygon projections are currently intersecting
				float intervalDist = IntervalDistance(minA, maxA, minB, maxB);
				// A positive gap on any one axis proves the shapes are not touching now.
				if (intervalDist > 0f)
				{
					result.Intersecting = false;
				}

				// ===== 2. Now find if the polygons *will* intersect =====

				// Project the velocity on the current axis
				float velocityProjection = Vector2.Dot(axis, velocityA);

				// Get the projection of polygon A during the movement
				if (velocityProjection < 0)
				{
					minA += velocityProjection;
				}
				else
				{
					maxA += velocityProjection;
				}

				// Do the same test as above for the new projection
				intervalDist = IntervalDistance(minA, maxA, minB, maxB);
				if (intervalDist > 0)
				{
					result.WillIntersect = false;
				}

				// If the polygons are not intersecting and won't intersect, exit the loop
				if (result.NoCollisions())
					break;

				// Check if the current interval distance is the minimum one. If so store
				// the interval distance and the current distance.
				// This will be used to calculate the minimum translation vector
				intervalDist = Math.Abs(intervalDist);
				if (intervalDist < minIntervalDistance)
				{
					minIntervalDistance = intervalDist;
					translationAxis = axis;

					Vector2 d = colliderDataA.Center + colliderAPos - (colliderDataB.Center + colliderBPos);
					// Flips the axis to point from B toward A, so the translation pushes A away
					// from B.
					if (Vector2.Dot(d, translationAxis) < 0)
						translationAxis *= -1;
				}
			}

			// The minimum translation vector can be used to push the polygons apart.
			if (result.WillIntersect)
			{
				// Translation stays zero when no future overlap is found.
				result.Translation = translationAxis * minIntervalDistance;
			}

			return result;
		}
		/// <summary>
		/// Make a projection of all points in collider on an axis.
		/// </summary>
		/// <remarks> Store into 'min' and 'max' the minimum and maximum value along the axis.</remarks>
		private static void Project(ColliderData colliderData, Vector2 colliderPos, Vector2 axis, ref float min, ref float max)
		{
			// Starts from the extremes so the first point sets both values; with no points, min
			// stays above max.
			min = float.MaxValue;
			max = float.MinValue;

			for (int edgeIndex = 0; edgeIndex < colliderData.Points.Length; edgeIndex++)
			{
				// Points are relative to the collider, so the given position moves them into world
				// space; rotation is not applied.
				float dotProduct = Vector2.Dot(colliderData.Points[edgeIndex] + colliderPos, axis);
				max = Math.Max(max, dotProduct);
				min = Math.Min(min, dotProduct);
			}
		}
	
		/// <summary>
		/// Returns a distance between two itervals.
		/// </summary>
		/// <remarks> Negative distance indicates that those intervals overlap. </remarks>
		private static float IntervalDistance(float minA, float maxA, float minB, float maxB)
		{
			// Measures from the lower interval's max to the higher one's min, e.g. A=[0,2],
			// B=[3,5] gives 1, and A=[0,4] gives -1.
			if (minA < minB)
			{
				return minB - maxA;
			}
			else
			{
				return minA - maxB;
			}
		}

		/// <summary>
		/// Get data from some collider.
		/// </summary>
		/// <remarks> Cache them for a faster computation.</remarks>
		/// <returns>If the collider is supported data is returned, else returns nothing.</returns>
		private static ColliderData? GetDataFromCache(Collider2D collider)
		{
			if (collider is BoxCollider2D)
			{
				return GetDataFromCache(collider as BoxCollider2D);
			}
			if (collider is PolygonCollider2D)
			{
				return GetDataFromCache(collider as PolygonCollider2D);
			}

			// Other collider types return null, so callers must handle a missing result.
			return null;
		}

		/// <summary>
		/// Get data from a polygon collider.
		/// </summary>
		private static ColliderData? GetDataFromCache(PolygonCollider2D poly)
		{
			ColliderData data;

			// Check cache for a data
			var hash = GetHashKey(poly);
			bool found = cachedCollidersData.TryGetValue(hash, out data);
			if (found)
				return data;

			// Calculate data
			data = CalculatePolygonColliderData(poly);

			// Store the data into the cache
			cachedCollidersData[hash] = data;

			return data;
		}

		/// <summary>
		/// Get data from a box collider.
		/// </summary>
		private static ColliderData? GetDataFromCache(BoxCollider2D box)
		{
			ColliderData data;

			// Check cache for a data
			var hash = GetHashKey(box);
			bool found = cachedCollidersData.TryGetValue(hash, out data);
			if (found)
				return data;

			// Calculate data
			data = CalculateBoxColliderData(box);

			// Store the data into the cache
			cachedCollidersData[hash] = data;

			return data;
		}
		
		/// <summary>
		/// Calculated necessary data for polygon collider.
		/// </summary>
		private static ColliderData CalculatePolygonColliderData(PolygonCollider2D poly)
		{
			// The scale is applied to points, and Edges are built from the scaled points; Center
			// comes unscaled from poly's own helper, and only Project reads Points.
			var points = ApplyScaleOnPoints(poly.points, poly.transform.localScale);
			ColliderData data = new ColliderData()
			{
				Points = points,
				Edges = poly.Edges(points),
				Center = poly.Center()
			};
			return data;
		}

		/// <summary>
		/// Calculated necessary data for box colliders
		/// </summary>
		private static ColliderData CalculateBoxColliderData(BoxCollider2D box)
		{
			var unscaledPoints = box.Points();
			var scaledPoints = ApplyScaleOnPoints(unscaledPoints, box.transform.localScale);

			var data = new ColliderData()
			{
				Center = box.offset,
				Points = scaledPoints,
				Edges = box.Edges(scaledPoints)
			};

			return data;
		}

		private static Vector2[] ApplyScaleOnPoints(Vector2[] originalPoints, Vector3 scale)
		{
			Vector2[] points = new Vector2[originalPoints.Length];
			for (int i = 0; i < originalPoints.Length; i++)
			{
				Vector2 point = originalPoints[i];
				// Uses absolute scale, so a mirrored object keeps its corner order and edge
				// normals, but also does not mirror the shape.
				point.x *= Math.Abs(scale.x);
				point.y *= Math.Abs(scale.y);
				points[i] = point;
			}
			return points;
		}

		private static int GetHashKey(PolygonCollider2D poly)
		{
			return poly.GetInstanceID();
		}

		private static int GetHashKey(BoxCollider2D box)
		{
			return box.GetInstanceID();
		}

	}

	public struct CollisionResult
    {
		public bool WillIntersect;
		public bool Intersecting;
		public Vector2 Translation;

		/// <summary>
		/// True only when both the current and the swept test found a separating axis.
		/// </summary>
		public bool NoCollisions()
        {
			return !Intersecting && !WillIntersect;
        }
    }
}
