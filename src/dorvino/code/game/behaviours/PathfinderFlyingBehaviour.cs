using Pathfinding;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours {
    /// <summary>
    /// Flies straight at the target position, read each frame from a followed object, and never
    /// asks for a path, so obstacles are not avoided.
    /// </summary>
    class PathfinderFlyingBehaviour : PathfinderBehaviour {

        public override void OnUpdate() {
           
            if (CanUpdatePath() == false) {
                movementData.InputDirection = Vector2.zero;
                return;
            }

            if (hasTarget) {
                if (pathfinderTargetObject != null) {
                    pathfinderTargetPosition = pathfinderTargetObject.transform.position;
                }
                Vector2 curPos = transform.position;
                Vector2 dir = pathfinderTargetPosition - curPos;
                //If we are not close to the target
                if (dir.magnitude > MinDistanceToTarget) {
                    movementData.InputDirection = dir.normalized;
                }
                else {
                    movementData.InputDirection = Vector2.zero;
                    // Raised every frame while within MinDistanceToTarget.
                    ReachedTarget();
                }

            }
            else {
                movementData.InputDirection = Vector2.zero;
            }
            DrawPath();
        }

        private void DrawPath() {
            Debug.DrawLine(transform.position, PathfindingTarget, Color.red);
        }
    }
}
