/*
 * Relocates the entity after its "L1_self_burrow" animation completes. The pathfinder collider is
 * disabled and the grid refreshed. A coroutine then waits one second and posts a new position
 * chosen around an entity tagged "leshy_teleport_target", or around this entity if there is none.
 * Finally it plays the burrow end animation and restores the collider and the grid.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_LeshyTeleport : CombatMoveScript
    {
        public LayerMask CollisionLayer;

        public float TeleportRadiusFromArenaCenter = 5f;

        protected Collider2D[] hits;
        private CorruptedLeshyBehaviour corruptedLeshyBehaviour;
        public CM_LeshyTeleport()
        {
        }
        public override void GetReferences()
        {
            base.GetReferences();
            this.hits = new Collider2D[10];
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (animationName == "L1_self_burrow" && eventName == "Complete")
            {
                corruptedLeshyBehaviour = this.sourceEntity.GetComponent<CorruptedLeshyBehaviour>();
                corruptedLeshyBehaviour.PathfinderCollider.enabled = false;
                corruptedLeshyBehaviour.UpdatepathfindingGridForLeshy();
                StartCoroutine(this.TeleportRoutine());
            }
        }

        private Vector2 GetTeleportPos()
        {
            Entity leshyTarget= Globals.Instance.EntityStore.GetEntityWithTag("leshy_teleport_target");
            Vector2 midPos = leshyTarget != null ? leshyTarget.transform.position : this.sourceEntity.transform.position;

            // Makes five attempts. Offsets add up on midPos, so each retry starts from the
            // previous candidate rather than from the centre. A candidate is accepted when no
            // CollisionLayer collider lies within 1 unit of it.
            for (int i = 0; i < 5; ++i)
            {
                midPos += DorvinoMath.RandomOnUnitCircle2(this.TeleportRadiusFromArenaCenter);
                int hitCount = Physics2D.OverlapCircleNonAlloc(midPos, 1.0f, this.hits, this.CollisionLayer.value);

                if (hitCount == 0)
                {
                    return midPos;
                }
            }

            // When all five candidates are blocked, the world origin is returned.
            return Vector2.zero;
        }

        private IEnumerator TeleportRoutine()
        {
            yield return new WaitForSeconds(1f);
            this.sourceEntity.PostSelfEvent(DorvinoEvents.PositionChanged, new MovementChangedEventArgs()
            {
                Position = this.GetTeleportPos()
            });

            ChangeEntityAnimation("L1_self_burrow_end", false);

            // The behaviour is fetched again here if it was not set by the animation event.
            if (corruptedLeshyBehaviour == null)
            {
                corruptedLeshyBehaviour = this.sourceEntity.GetComponent<CorruptedLeshyBehaviour>();
            }
            corruptedLeshyBehaviour.PathfinderCollider.enabled = true;
            corruptedLeshyBehaviour.UpdatepathfindingGridForLeshy();
        }
    }
}
