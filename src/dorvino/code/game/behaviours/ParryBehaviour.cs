/*
 * Keeps a shielded enemy's shield tag in step with its combat moves and handles being disarmed. A
 * move other than Block or MinionTaunt drops the tag when it starts, and any move ending restores
 * it. A shield hit plays the Block move, and Disarm plays a Staggered move with the disarm
 * animation; both aim at the Blackboard's target_layer. For detachable shields, the disarm
 * animation's Start and following events finish the disarm: the component turns itself off, drops
 * the tag for good and resets every SkinRandomizer.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using NodeCanvas.Framework;
using dorvino.code.game.map_generation;

namespace dorvino.code.game.behaviours {
    public class ParryBehaviour : DorvinoBehaviour {
        public bool IsDetachable = false;
        public bool HasBlockAnimation = true;
        public bool HasDisarmAnimation = true;

        bool startedDisarm = false;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
            base.OnSelfEvent(eventId, eventArgs);

            // Once ExecuteOnDisarmComplete disables the component, events still reach the base
            // handler but none below, so the shield tag is never added back.
            if (!enabled) {
                return;
            }

            switch (eventId) {
                //add and remove parry tags
                case DorvinoEvents.CombatMoveStarted:
                    CombatMoveEventArgs args = eventArgs as CombatMoveEventArgs;
                    // Block and MinionTaunt keep the shield tag; any other move drops it until the
                    // next CombatMoveEnded.
                    if (args.Settings.Name != "Block"
                        && args.Settings.Name != "MinionTaunt"
                        && entity.HasTag("shield")) {
                        entity.RemoveTag("shield");
                    }
                    break;

                case DorvinoEvents.CombatMoveEnded:
                    if (!entity.HasTag("shield") && enabled) {
                        entity.AddTag("shield");
                    }
                    break;

                case DorvinoEvents.EnemyShieldHit:
                    OnEnemyShieldHit(eventArgs);
                    break;

                //detect when an escudeiro is disarmed
                case DorvinoEvents.AnimationEvent:
                    AnimationEventArgs animArgs = eventArgs as AnimationEventArgs;
                    // This check comes before the Start check, so the Start event itself does not
                    // finish the disarm; once started, the next animation event of any name
                    // finishes it.
                    if (startedDisarm && IsDetachable) {
                        ExecuteOnDisarmComplete();
                    }
                    if (animArgs.AnimationName == "disarm" 
                        && animArgs.AnimationEvent == "Start"
                        && IsDetachable) {
                        startedDisarm = true;
                    }
                    if (animArgs.AnimationName == "disarm" 
                        && animArgs.AnimationEvent == "Complete"
                        && IsDetachable) {
                        ExecuteOnDisarmComplete();
                    }
                    break;
            }
        }

        void OnEnemyShieldHit(DorvinoEventArgs eventArgs) {
            if (!enabled) {
                return;
            }

            //check if there is a block animation to execute
            if (HasBlockAnimation) {
                CombatMoves moves = GetComponent<CombatMoves>();
                Blackboard blackboard = GetComponent<Blackboard>();

                // Both Block here and the disarm move below aim at the layer stored under
                // target_layer in this object's Blackboard.
                var targetLayer = blackboard.GetValue<LayerMask>("target_layer");
                moves.ExecuteCombatMove("Block", "block", targetLayer, null, true, false);
            }
        }

        public void Disarm() {
            //check if there is a disarm animation to execute
            if (HasDisarmAnimation) {
                CombatMoves moves = GetComponent<CombatMoves>();
                Blackboard blackboard = GetComponent<Blackboard>();

                var targetLayer = blackboard.GetValue<LayerMask>("target_layer");
                moves.ExecuteCombatMove("Staggered", "disarm", targetLayer, null, true, false);
            }
        }

        private void ExecuteOnDisarmComplete() {
            startedDisarm = false;
            // Disabling the component makes OnSelfEvent and OnEnemyShieldHit stop early, so the
            // shield is not restored or blocked again.
            enabled = false;
            entity.RemoveTag("shield");

            SkinRandomizer[] skinRandomizers = GetComponents<SkinRandomizer>();

            foreach (var skinRandomizer in skinRandomizers) {
                skinRandomizer.ResetSkin();
            }
        }
    }
}
