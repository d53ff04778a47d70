/*
 * Makes FocusedPushback an available state for the target while the buff is applied, adding it in
 * OnApply and removing it in OnRemoved.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Add Self Pushback")]
    class AddFocusedPushback : BuffEffect
    {
        private CharacterState targetState;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            targetState = buffTarget.GetComponent<CharacterState>();
            targetState.AddToAvailableStates(LifecycleState.FocusedPushback);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            // Uses the CharacterState cached in OnApply rather than looking it up again.
            targetState.RemoveFromAvailableStates(LifecycleState.FocusedPushback);
        }
    }
}
