/*
 * Shields the target from one lifecycle state by removing it from the character's available states
 * on apply and adding it back on removal.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Add protection from state")]
    class AddProtectionBuff : BuffEffect
    {
        public LifecycleState ProtectionAgainst;

        private CharacterState state;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            state = buffTarget.GetComponent<CharacterState>();
            state.RemoveFromAvailableStates(ProtectionAgainst);

            base.OnApply(buffTarget, buffDuration);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            // Looked up again rather than relying on the cached field, which is cleared right
            // after.
            state = buffTarget.GetComponent<CharacterState>();
            state.AddToAvailableStates(ProtectionAgainst);
            state = null;

            base.OnRemoved(buffTarget);
        }
    }
}
