/*
 * On apply, reads the id of the player's equipped magic item and passes it to GameActions.AddItem
 * for the buffed entity, with 0 as the last argument.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class DuplicateEquippedMagicItem : BuffEffect
    {
        string uniqueName = "DuplicateEquippedMagicItem";

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            string equippedMagicItem = DorvinoGame.CurrentGame.Player.Inventory.EquippedMagicItem;
            Globals.Instance.GameActions.AddItem(buffTarget, equippedMagicItem, 0);
        }
    }
}
