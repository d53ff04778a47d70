/*
 * Steers around obstacles by raycasting. Each frame it casts three parallel rays along the input
 * direction, or along the facing direction when there is no input; the side rays start
 * AvoidanceRadius either side of the centre ray. It stores their hit distances, then computes
 * freeMoveDir by turning the direction in 5-degree steps toward the side with more room. The
 * turning stops once the centre ray is clear beyond four radii, once neither side is closer than
 * the centre, or when 90 degrees is reached.
 */
using UnityEngine;
using dorvino.code.game.components;
using dorvino.code.game.utils;
using System.Collections.Generic;
using dorvino.code.engine;

namespace dorvino.code.game.behaviours
{
    [RequireComponent(typeof(MoveBehaviour))]
    public class ObstacleAvoidanceBehaviour : DorvinoBehaviour
    {
        public float AvoidanceRadius = 1f;

        private MovementData movementData;
        private Vector2 freeMoveDir;

        private Ray2D centerRay;
        private Ray2D rightRay;
        private Ray2D leftRay;

        private float distC;
        private float distL;
        private float distR;

        private LayerMask layersToAvoid;

        public override void GetReferences()
        {
            base.GetReferences();
            movementData = GetComponent<MovementData>();

            // The mask is built from four named layers, so all obstacles must sit on one of them
            // to be seen.
            layersToAvoid = 0;

            var layerNames = new List<string>
            {
                "Default",
                "EnvironmentBox",
                "EnvironmentGap",
                "Hitable_Environment"
            };

            foreach (var layerName in layerNames)
                layersToAvoid |= 1 << LayerMask.NameToLayer(layerName);
        }

        public override void OnUpdate()
        {
            var direction = movementData.InputDirection;

            // With no input, the rays use the facing direction so they still point somewhere while
            // the character stands still.
            if (direction.sqrMagnitude == 0)
                direction = movementData.Facing;

            direction.Normalize();

            // Vector2.Perpendicular turns the direction 90 degrees counter-clockwise. rightRay
            // therefore starts on that side and leftRay on the other.
            var sideOffset = Vector2.Perpendicular(direction).normalized;

            centerRay = new Ray2D(gameObject.transform.position, direction);
            rightRay = new Ray2D((Vector2)gameObject.transform.position + sideOffset * AvoidanceRadius, direction);
            leftRay = new Ray2D((Vector2)gameObject.transform.position - sideOffset * AvoidanceRadius, direction);

            distC = GetHitDistance(centerRay);
            distL = GetHitDistance(leftRay);
            distR = GetHitDistance(rightRay);

            freeMoveDir = GetFreemoveDir(gameObject.transform.position, direction, AvoidanceRadius, 0);
        }

        private Vector2 GetFreemoveDir(Vector2 pos, Vector2 dir, float radius, float deviationSoFar)
        {
            // Each step adds 5 to the deviation, so after 18 turns the search gives up and returns
            // a zero vector.
            if (deviationSoFar >= 90)
                return Vector2.zero;

            var normL = Vector2.Perpendicular(dir);
            normL = normL.normalized;

            var centerRay = new Ray2D(pos, dir);
            var centerDist = GetHitDistance(centerRay);

            // The path counts as clear beyond four radii. GetHitDistance returns ten radii when
            // nothing is hit, so an unobstructed centre ray always passes. Example: with a radius
            // of 1, a hit at 3.5 is blocked but one at 4.5 is clear.
            if (centerDist > radius * 4)
            {
                Debug.DrawLine(pos, pos + dir * 3, Color.magenta);
                return dir;
            }
            else
            {
                Debug.DrawLine(pos, pos + dir * 3, Color.red);
            }

            var leftRay = new Ray2D(pos + normL * AvoidanceRadius, dir);
            var l = GetHitDistance(leftRay);

            // If the ray on the normL side hits nearer than the centre ray, the direction is
            // rotated by -5 and checked again. The ray on the other side is only tested when this
            // one is not nearer.
            if (l < centerDist)
            {
                return GetFreemoveDir(pos, dir.Rotate(-5), radius, deviationSoFar + 5);
            }

            var rightRay = new Ray2D(pos - normL * AvoidanceRadius, dir);
            var r = GetHitDistance(rightRay);

            if (r < centerDist)
            {
                return GetFreemoveDir(pos, dir.Rotate(5), radius, deviationSoFar + 5);
            }

            // Neither side is nearer than the centre, so the direction is kept even though the
            // centre ray is within four radii.
            return dir;
        }

        private float GetHitDistance(Ray2D ray)
        {
            // Rays reach ten radii, and a miss reports that same maximum. A miss and a hit at the
            // very end of the ray therefore give the same distance.
            var hit = Physics2D.Raycast(ray.origin, ray.direction, AvoidanceRadius * 10, layersToAvoid);
            return hit.collider != null ? hit.distance : AvoidanceRadius * 10;
        }

        /// <summary>
        /// Draws the three rays in cyan at twice the radius, their hit distances in red, and
        /// freeMoveDir in magenta at three units. Nothing is drawn while there is no input.
        /// </summary>
        private void DrawDebugLines()
        {
            if (movementData.InputDirection.magnitude == 0)
                return;

            Debug.DrawLine(centerRay.origin, centerRay.origin + centerRay.direction * 2 * AvoidanceRadius, Color.cyan);
            Debug.DrawLine(rightRay.origin, rightRay.origin + rightRay.direction * 2 * AvoidanceRadius, Color.cyan);
            Debug.DrawLine(leftRay.origin, leftRay.origin + leftRay.direction * 2 * AvoidanceRadius, Color.cyan);

            Debug.DrawLine(centerRay.origin, centerRay.origin + centerRay.direction * distC, Color.red);
            Debug.DrawLine(rightRay.origin, rightRay.origin + rightRay.direction * distR, Color.red);
            Debug.DrawLine(leftRay.origin, leftRay.origin + leftRay.direction * distL, Color.red);

            Debug.DrawLine(transform.position, (Vector2)transform.position + freeMoveDir * 3, Color.magenta);
        }
    }
}
