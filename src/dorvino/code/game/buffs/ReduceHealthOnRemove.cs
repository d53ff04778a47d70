/*
 * When the buff ends on a living target, sets the target's current willpower to HPValueOnRemove
 * and then runs the base removal.
 */
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs {
    class ReduceHealthOnRemove : BuffEffect {
        public float HPValueOnRemove = 1;

        public override void OnRemoved(global::dorvino.code.engine.Entity buffTarget) {
            if(!buffTarget.IsDead) {
                CharacterStats stats = buffTarget.GetComponent<CharacterStats>();
                stats.CurrentWillpower = HPValueOnRemove;
            }
            base.OnRemoved(buffTarget);
        }
    }
}
