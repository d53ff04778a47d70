/*
 * Gives an enemy a deflecting shield. On EnemyShieldHit it plays the Block move with
 * BlockAnimation. It also keeps the "deflect" tag in step with combat moves: the tag comes off
 * when most moves start and goes back on when a move ends. While the component is disabled, none
 * of this runs.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;

namespace dorvino.code.game.behaviours
{
    public class DeflectBehaviour : DorvinoBehaviour
    {
        public bool IsDetachable;
        public bool HasBlockAnimation = true;
        public string BlockAnimation = "block";

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if (!enabled)
            {
                return;
            }

            switch (eventId)
            {
                case DorvinoEvents.EnemyShieldHit:
                    OnEnemyShieldHit(eventArgs);
                    break;
                case DorvinoEvents.CombatMoveStarted:
                    // Treats the event data as CombatMoveEventArgs; its Settings.Name identifies
                    // the starting move.
                    var finishArgs = eventArgs as CombatMoveEventArgs;
                    // The tag is removed when any move except Block and MinionTaunt starts, so it
                    // stays on through those two.
                    if (finishArgs.Settings.Name != "Block" && finishArgs.Settings.Name != "MinionTaunt" && entity.HasTag("deflect"))
                    {
                        entity.RemoveTag("deflect");
                    }
                    break;
                // Any move that ends adds the tag back.
                case DorvinoEvents.CombatMoveEnded:
                    // The HasTag check avoids adding the tag when it is already present.
                    if (!entity.HasTag("deflect"))
                    {
                        entity.AddTag("deflect");
                    }
                    break;
                default:
                    break;
            }
        }

        private void OnEnemyShieldHit(DorvinoEventArgs eventArgs)
        {
            if (!enabled)
            {
                return;
            }

            // Without a block animation, a shield hit changes nothing here.
            if (HasBlockAnimation)
            {
                // The target layer is read from the NodeCanvas blackboard key "target_layer". The
                // entity therefore needs both a blackboard holding that key and a CombatMoves
                // component.
                var combatMoves = GetComponent<CombatMoves>();
                var blackboard = GetComponent<NodeCanvas.Framework.Blackboard>();
                var targetMask = blackboard.GetValue<LayerMask>("target_layer");
                combatMoves.ExecuteCombatMove("Block", BlockAnimation, targetMask, null, true, false);
            }
        }
    }
}
