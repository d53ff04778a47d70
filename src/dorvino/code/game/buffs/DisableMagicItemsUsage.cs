/*
 * Blocks magic item use while the buff lasts. OnApply sets world flag "magic_items_usage_disabled"
 * to "true" and posts MagicItemUseDisabled. OnRemoved sets the flag to "false" and posts
 * MagicItemUseEnabled, both with null event args.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs {
    class DisableMagicItemsUsage : BuffEffect {

        public override void OnApply(Entity buffTarget, float buffDuration) {
            base.OnApply(buffTarget, buffDuration);

            DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("magic_items_usage_disabled", "true");
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.MagicItemUseDisabled, null);
        }

        public override void OnRemoved(Entity buffTarget) {
            base.OnRemoved(buffTarget);

            DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("magic_items_usage_disabled", "false");
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.MagicItemUseEnabled, null);
        }
    }
}
