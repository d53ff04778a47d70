/*
 * An item effect that, on pick-up, adds a clone of its WeaponData to the current player's
 * inventory. It does nothing when no weapon data is assigned.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.user_data;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.items
{
	class ItemEffectAddWeapon : ItemEffect
	{
		public WeaponData WeaponData;

		public override void OnPickUp(Entity targetEntity)
		{
			if (WeaponData == null)
				return;

			base.OnPickUp(targetEntity);

			Inventory inventory = DorvinoGame.CurrentGame.Player.Inventory;
			inventory.AddWeapon(targetEntity, WeaponData.Clone(), false);
		}
	}
}
