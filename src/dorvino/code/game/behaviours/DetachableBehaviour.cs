/*
 * Lets an entity be disarmed. Disarm plays the Staggered move with the "disarm" animation, using
 * the blackboard's target layer. When disarming finishes, the component removes the "detachable"
 * tag, resets every SkinRandomizer on the object and disables itself.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;

namespace dorvino.code.game.behaviours
{
    public class DetachableBehaviour : DorvinoBehaviour
    {
        private bool startedDisarm;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if (!enabled)
            {
                return;
            }

            switch (eventId)
            {
                case DorvinoEvents.AnimationEvent:
                    var animationInfo = eventArgs as AnimationEventArgs;

                    // Once the disarm animation has started, the next animation event of any kind
                    // finishes the disarm. This can happen before the disarm "Complete" event
                    // arrives.
                    if (startedDisarm)
                    {
                        ExecuteOnDisarmComplete();
                    }

                    if (animationInfo.AnimationName == "disarm" && animationInfo.AnimationEvent == "Start")
                    {
                        startedDisarm = true;
                    }

                    if (animationInfo.AnimationName == "disarm" && animationInfo.AnimationEvent == "Complete")
                    {
                        ExecuteOnDisarmComplete();
                    }

                    break;
                default:
                    break;
            }
        }

        public void Disarm()
        {
            var blackboard = this.GetComponent<NodeCanvas.Framework.Blackboard>();
            var targetMask = blackboard.GetValue<LayerMask>("target_layer");

            // The entity needs a NodeCanvas blackboard with a "target_layer" value and a
            // CombatMoves component for this call.
            this.GetComponent<CombatMoves>().ExecuteCombatMove("Staggered", "disarm", targetMask, null, true, false);
        }

        private void ExecuteOnDisarmComplete()
        {
            // Disabling the component makes the enabled check at the top drop any events that
            // arrive afterwards.
            this.enabled = false;

            entity.RemoveTag("detachable");

            var skinRandomizers = GetComponents<SkinRandomizer>();
            foreach (var skinRandomizer in skinRandomizers)
            {
                skinRandomizer.ResetSkin();
            }
        }
    }
}
