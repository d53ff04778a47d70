/*
 * Keeps the pathfinding grid in step with an obstacle that slides while its character has the
 * FocusedPushback state. OnUpdate detects when that state starts and stops. StartMoving takes a
 * snapshot of the collider bounds, and StopMoving posts grid updates for both the snapshot and the
 * final bounds. Both methods are virtual, so subclasses such as RockPushableObstacle can add work
 * around them.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class PushableObstacleBehaviour : DorvinoBehaviour
    {
        
        private bool isSliding;
        
        private CharacterState charState;
        private Collider2D obstacleCollider;
        /// <summary>
        /// Collider area before the slide began. It only has meaning between a StartMoving and the
        /// StopMoving that follows it.
        /// </summary>
        private Bounds startingPositionBounds;

        public override void GetReferences()
        {
            base.GetReferences();
            obstacleCollider = GetComponent<Collider2D>();
            charState = GetComponent<CharacterState>();
        }

        public override void OnUpdate()
        {
            if (!isSliding && charState.HasActiveState(LifecycleState.FocusedPushback))
            {
                StartMoving();
            }
            else if (isSliding && !charState.HasActiveState(LifecycleState.FocusedPushback))
            {
                StopMoving();
            }
        }

        protected virtual void StartMoving()
        {
            isSliding = true;
            startingPositionBounds = new Bounds(obstacleCollider.bounds.center, obstacleCollider.bounds.size);
        }
        
        protected virtual void StopMoving()
        {
            isSliding = false;
            
            UpdatePathfindingGrid();
        }

        private void UpdatePathfindingGrid()
        {
            // Two updates are posted: the first refreshes the cells the obstacle covered before
            // the slide, the second refreshes the cells it covers now. If the obstacle never
            // moved, both carry the same bounds.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateGridForObject,
                new ObstacleColliderBoundsEventArgs() { ColliderBounds = startingPositionBounds });
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateGridForObject,
                new ObstacleColliderBoundsEventArgs() { ColliderBounds = obstacleCollider.bounds });
        }
        
    }
}
