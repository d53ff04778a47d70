/*
 * On apply, spawns the item named by itemId at the target and removes one copy of it from the
 * player's inventory, returning before either step when itemId is null.
 */
using UnityEngine;
using dorvino.code.game.buffs;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    internal class DropRandomItem : BuffEffect
    {
        public override void OnApply(dorvino.code.engine.Entity buffTarget, float buffDuration)
        {
            Inventory inventory = DorvinoGame.CurrentGame.Player.Inventory;

            string itemId = null;

            if (itemId == null)
            {
                return;
            }

            Globals.Instance.GameActions.SpawnItem(itemId, buffTarget.transform.position, "drop");
            inventory.RemoveItem(itemId, buffTarget, 1);
        }
    }
}
