/*
 * When either self-burrow animation completes, disables the pathfinder collider, refreshes the
 * grid and posts a new position. It then plays the matching end animation, re-enables the collider
 * and refreshes again, all within the same call. The destination is the entity tagged
 * "leshy_teleport_target_L2" if there is one, otherwise the nearest ancestor room, otherwise the
 * current position.
 */
using UnityEngine;
using Spine.Unity;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{ 
    public class CM_LeshyTeleport_L2 : CombatMoveScript
    {
        public CM_LeshyTeleport_L2()
        {
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            // Both burrow variants share this handling; the end animation is picked from the
            // animation name below.
            if (animationName == "L2_self_burrow" || animationName == "L2_self_burrow_no_hands")
                if (eventName == "Complete")
                {
                    CorruptedLeshyBehaviour corruptedLeshyBehaviour = this.sourceEntity.GetComponent<CorruptedLeshyBehaviour>();
                    corruptedLeshyBehaviour.PathfinderCollider.enabled = false;
                    corruptedLeshyBehaviour.UpdatepathfindingGridForLeshy();
                    this.sourceEntity.PostSelfEvent(DorvinoEvents.PositionChanged, new MovementChangedEventArgs()
                    {
                        Position = this.GetTeleportPos()
                    });

                    string endAnim = animationName == "L2_self_burrow" ? "L2_self_burrow_end" : "L2_self_burrow_no_hands_end";
                    ChangeEntityAnimation(endAnim, false);

                    // The collider comes back within the same call, so the grid lacks it only
                    // between the two refresh calls.
                    corruptedLeshyBehaviour.PathfinderCollider.enabled = true;
                    corruptedLeshyBehaviour.UpdatepathfindingGridForLeshy();
                }
        }

        private Vector2 GetTeleportPos()
        {
            Entity leshyTarget = Globals.Instance.EntityStore.GetEntityWithTag("leshy_teleport_target_L2");
            if(leshyTarget!=null)
                return leshyTarget.transform.position;
            DorvinoRoom currRoom = this.GetCurrentRoom();
            if(currRoom!=null)
                return currRoom.transform.position;
            return this.sourceEntity.transform.position;
        }
        private DorvinoRoom GetCurrentRoom()
        {
            // The search starts from this component's own parent transform, not the source
            // entity's.
            Transform ancestor;
            // Walks up the hierarchy and returns the nearest parent that has a DorvinoRoom.
            for (ancestor = this.transform.parent; ancestor != null; ancestor = ancestor.parent)
            {
                DorvinoRoom room;
                if ((room = ancestor.GetComponent<DorvinoRoom>()) != null)
                {
                    return room;
                }
            }

            // Null when no ancestor has a room, which sends GetTeleportPos to its last fallback.
            return null;
        }
    }
}
