using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.map_generation;

namespace dorvino.code.game.combat.moves
{
    public class CM_LeshyTeleport_L3 : CombatMoveScript
    {
        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            // Change animation to emerging from ground
            if (animationName == "L2_self_burrow" && eventName == Strings.AnimationEvents.Complete)
            {
                /* Temporarily turn off collider, so that character is not spawned inside another wall */
                CorruptedLeshyBehaviour leshyBehaviour = sourceEntity.GetComponent<CorruptedLeshyBehaviour>();
                // The collider is switched off before the grid refresh so the Leshy's own body is
                // not counted as blocking the destination.
                leshyBehaviour.PathfinderCollider.enabled = false;
                leshyBehaviour.UpdatepathfindingGridForLeshy();

                // Move to the teleport position
                sourceEntity.PostSelfEvent(DorvinoEvents.PositionChanged, new MovementChangedEventArgs
                {
                    Position = GetTeleportPos()
                });

                ChangeEntityAnimation("L3_self_burrow_end");
                // Re-enabled only after the forced move, so the refreshed grid reflects the new
                // position.
                leshyBehaviour.PathfinderCollider.enabled = true;
                leshyBehaviour.UpdatepathfindingGridForLeshy();
            }
        }
        /// <summary>
        /// Fallback order: tagged target entity, then the centre of the enclosing room, then the
        /// current position, so a position is always returned.
        /// </summary>
        private Vector2 GetTeleportPos()
        {
            // Search for the target in the tag
            var teleportTargetGO = Globals.Instance.EntityStore.GetEntityWithTag("leshy_teleport_target_L3");
            if (teleportTargetGO)
            {
                return teleportTargetGO.transform.position;
            }

            // Search for first room containing this move
            DorvinoRoom dorvinoRoom = GetCurrentRoom();
            if (dorvinoRoom)
            {
                return dorvinoRoom.transform.position;
            }

            return sourceEntity.transform.position;
        }
        /// <summary>
        /// Walks up from this move's parent and returns the nearest ancestor carrying a DorvinoRoom,
        /// or null if none exists.
        /// </summary>
        private DorvinoRoom GetCurrentRoom()
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                var room = t.GetComponent<DorvinoRoom>();
                if (room)
                {
                    return room;
                }
            }
            return null;
        }
        /// <summary>
        /// Damage is ignored for the whole move; end and cancel both clear the flag so the Leshy
        /// cannot stay invulnerable.
        /// </summary>
        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            sourceEntity.GetComponent<CharacterStats>().IgnoreDamage = true;
        }
        public override void OnCombatMoveEnd()
        {
            base.OnCombatMoveEnd();
            sourceEntity.GetComponent<CharacterStats>().IgnoreDamage = false;
        }
        public override void OnCanceled()
        {
            base.OnCanceled();
            sourceEntity.GetComponent<CharacterStats>().IgnoreDamage = false;
        }

    }
}
