/*
 * Marks the target with the vile_tongue tag while the buff lasts. It also posts persistent
 * equipped and unequipped events through the global event system on apply and on removal.
 */
using UnityEngine;
using dorvino.code.game.utils;
using dorvino.code.engine;

namespace dorvino.code.game.buffs
{
    class VileTongueEffect : BuffEffect
    {
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            buffTarget.AddTag("vile_tongue");
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.VileTongueEquiped);
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            buffTarget.RemoveTag("vile_tongue");
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.VileTongueUnequiped);
        }
    }
}
