/*
 * Takes one lifecycle state out of the target's available states while the buff lasts. If
 * ReAddOnRemove is set, the state is put back on removal.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Add Gold To HP when pick Up")]
    class RemoveStateFromChar : BuffEffect {
        public LifecycleState State;

        public bool ReAddOnRemove = true;

        CharacterState charState;

        public override void OnApply(global::dorvino.code.engine.Entity buffTarget, float buffDuration) {
            base.OnApply(buffTarget, buffDuration);

            charState = buffTarget.GetComponent<CharacterState>();
            charState.RemoveFromAvailableStates(State);            
        }

        public override void OnRemoved(global::dorvino.code.engine.Entity buffTarget) {
            base.OnRemoved(buffTarget);
            // The charState check skips re-adding when no CharacterState was found. With
            // ReAddOnRemove off, the state stays removed after the buff ends.
            if(charState && ReAddOnRemove) {
                charState.AddToAvailableStates(State);
            }
        }
    }
}
