/*
 * Converts the input held in MovementData into a desired speed on each update, and resets it when
 * there is neither input nor an active combat move. With AutoAvoid on and an enabled collider,
 * three parallel rays probe ahead. The direction is then turned in DeviationDelta steps until all
 * rays are clear or MaxDeviation is reached, and the speed's magnitude is kept. A PositionChanged
 * event moves both MovementData and the transform.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.components;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
	[RequireComponent(typeof(MovementData))]
	public class MoveBehaviour : DorvinoBehaviour
	{
		[Header("Auto Avoidance")]
		public bool AutoAvoid;
		public float Radius = 0.5f;
		public float AvoidLookAheadDistance = 1.0f;
		public float MaxDeviation = 90.0f;
		public float DeviationDelta = 5.0f;
		public bool AbortAvoidOnMaxDeviation;
		LayerMask layersToAvoid;

		MovementData movementData;
		CombatMoves combatMoves;
		Collider2D collider;


		public override void GetReferences()
		{
			base.GetReferences();
			movementData = GetComponent<MovementData>();
			combatMoves = GetComponent<CombatMoves>();
			collider = GetComponent<Collider2D>();
			layersToAvoid = (LayerMask)0;
			var layerNames = new System.Collections.Generic.List<string>() { "Default", "EnvironmentBox", "EnvironmentGap", "Hitable_Environment" };
			foreach(var layer in layerNames)
			{
				layersToAvoid |= 1 << LayerMask.NameToLayer(layer); 
			}
		}

		public override void OnUpdate()
		{
			if (movementData.LookAtEnabled && movementData.InputDirection != Vector2.zero)
			{
				movementData.ComputeFacing(false);
			}

			///Be it Anihilate or any other attack, currently in progress
			if (movementData.InputDirection != Vector2.zero || (combatMoves != null && combatMoves.HasActiveMove()))
			{
				movementData.ComputeDesiredSpeed();

				///Check for environment through ray-casting in front
				if (collider != null && collider.enabled && AutoAvoid)//needs pathfinding data instead of bounding boxes
				{
					Vector2 pos = transform.position;
					Vector2 dir = movementData.DesiredSpeed;
					// The magnitude is saved so that avoidance changes only the direction, never
					// the speed.
					float magnitude = dir.magnitude;
					Vector2 newDir;

					// With AbortAvoidOnMaxDeviation false, the result is applied even when the
					// search gave up; newDir is then the last direction tried.
					if (ComputeAutoAvoidDir(pos, dir, Radius, AvoidLookAheadDistance, 0.0f, out newDir) || (AbortAvoidOnMaxDeviation == false)) ///NewDir might be same as before
					{
						// Normalised because a direction returned before the normalise step in
						// ComputeAutoAvoidDir can still carry the original length.
						newDir.Normalize();
						movementData.DesiredSpeed = newDir * magnitude;
					}
				}
			}
			else
			{
				movementData.ResetDesiredSpeed();
			}
		}

		protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			base.OnSelfEvent(eventId, eventArgs);

			if (eventId == DorvinoEvents.PositionChanged)
			{
				var charEventData = eventArgs as MovementChangedEventArgs;
				movementData.ForceSetPosition(charEventData.Position);
				transform.position = charEventData.Position;
			}
		}

		void DrawDebugLines()
		{
			Debug.DrawLine(this.gameObject.transform.position, this.gameObject.transform.position + new Vector3(movementData.Facing.x, movementData.Facing.y, 0), Color.green);
			Debug.DrawLine(this.gameObject.transform.position, this.gameObject.transform.position + new Vector3(movementData.InputDirection.x, movementData.InputDirection.y, 0), Color.yellow);
		}

		/// <summary>
		/// Each call probes the current direction and, if it is blocked, recurses with the
		/// direction rotated by DeviationDelta, adding that step to deviationSoFar. With the
		/// defaults (90 and 5) there are at most 18 probing calls before it returns false. It
		/// returns true only when all three rays are clear.
		/// </summary>
		bool ComputeAutoAvoidDir(Vector2 pos, Vector2 dir, float radius, float avoidLookahead, float deviationSoFar, out Vector2 newDir)
		{
			if (deviationSoFar >= MaxDeviation)
			{
				newDir = dir;
				return false;
			}

			dir.Normalize();

			Vector2 left = Vector2.Perpendicular(dir).normalized;

			Ray2D centerRay = new Ray2D(pos, dir);
			float hCenter = GetHitDistance(centerRay, avoidLookahead);
			Debug.DrawLine(centerRay.origin, centerRay.origin + centerRay.direction * avoidLookahead, Color.blue);
			Debug.DrawLine(centerRay.origin, centerRay.origin + centerRay.direction * hCenter, Color.cyan);

			Ray2D leftRay = new Ray2D(pos + left * radius, dir);
			float hLeft = GetHitDistance(leftRay, avoidLookahead);
			Debug.DrawLine(leftRay.origin, leftRay.origin + leftRay.direction * avoidLookahead, Color.blue);
			Debug.DrawLine(leftRay.origin, leftRay.origin + leftRay.direction * hLeft, Color.cyan);

			Ray2D rightRay = new Ray2D(pos - left * radius, dir);
			float hRight = GetHitDistance(rightRay, avoidLookahead);
			Debug.DrawLine(rightRay.origin, rightRay.origin + rightRay.direction * avoidLookahead, Color.blue);
			Debug.DrawLine(rightRay.origin, rightRay.origin + rightRay.direction * hRight, Color.cyan);

			// A miss returns twice the look-ahead, so a value above avoidLookahead means that ray
			// hit nothing.
			if(hCenter > avoidLookahead && hLeft > avoidLookahead && hRight > avoidLookahead)
			{
				Debug.DrawLine(pos, pos + dir * 3.0f, Color.magenta);
				newDir = dir;
				return true;
			}

			Debug.DrawLine(pos, pos + dir * 3.0f, Color.red);

			// Taken when the left ray hits nearer, or when the sides tie nearer than the centre.
			// For example, with a look-ahead of 1, hLeft 0.4 and hRight 2.0 (a miss) rotate by
			// -DeviationDelta.
			if (hLeft < hRight || (hLeft == hRight && hLeft < hCenter))
			{
				return ComputeAutoAvoidDir(pos, dir.Rotate(-DeviationDelta), radius, avoidLookahead, deviationSoFar + DeviationDelta, out newDir);
			}
			else if (hRight < hCenter || hRight < hLeft)
			{
				// Here the right ray hits nearer than the left or the centre, so the rotation is
				// +DeviationDelta.
				return ComputeAutoAvoidDir(pos, dir.Rotate(DeviationDelta), radius, avoidLookahead, deviationSoFar + DeviationDelta, out newDir);
			}

			// Reached only when both side distances are equal and no shorter than the centre's,
			// e.g. the centre hits at 0.3 while both sides miss; no turn is chosen.
			newDir = dir;
			return false;
		}

		/// <summary>
		/// Returns the hit distance within distance, or distance * 2 on a miss.
		/// </summary>
		float GetHitDistance(Ray2D ray, float distance)
		{
			var hit = Physics2D.Raycast(ray.origin, ray.direction, distance, layersToAvoid );
			if (hit.collider == null)
				return distance * 2.0f;
			else
				return hit.distance;
		}
	}
}
