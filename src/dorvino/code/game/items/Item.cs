/*
 * A component for items that forwards equip, unequip and pick-up to the ItemEffect on the same
 * GameObject, and does nothing when there is none. It also chooses a weapon-specific hint from
 * localized strings and checks whether a world flag has unlocked the item.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game.items
{
	public class Item : SellableItem
	{
		public enum ItemType
		{
			Pickup,
			Talisman,
			Magic,
			Objective,
			Ore,
			Enhancement,
			Rune
		}

		public ItemType Type;
		public Sprite SpineSprite;
		public Sprite UISprite;
		public Sprite SpineSpriteSecondary;
		[Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
		public string CombatMoveName;

		public bool CanBeEquiped = true;
		public bool CannotBeLost;
		public bool CanBeRecovered = true;
		public string RequiredWorldFlag;

		public void Unequip(Entity target)
		{
			// GetComponent returns a single ItemEffect, so only one effect on the object receives
			// these callbacks.
			ItemEffect effect = GetComponent<ItemEffect>();
			if (effect)
			{
				effect.OnUnequip(target);
			}
		}

		public void Equip(Entity target)
		{
			ItemEffect effect = GetComponent<ItemEffect>();
			if (effect)
			{
				effect.OnEquip(target);
			}
		}

		public void PickUp(Entity target)
		{
			ItemEffect effect = GetComponent<ItemEffect>();
			if (effect)
			{
				effect.OnPickUp(target);
			}
		}

        public string GetWeaponisedDisplayHint(string weaponId)
        {
            // The key is Id + "_" + weaponId + ".desc". For example, an item named sword with
            // weaponId bow looks up "sword_bow.desc". A null or empty result falls back to the
            // generic DisplayHint.
            var hint = GetLocalizedProperty("_"+weaponId+".desc");
            if (string.IsNullOrEmpty(hint))
            {
                return DisplayHint;
            }
            return hint;
        }

        public bool IsUnlocked()
		{
			//this condition is needed because this function is called at inventory at start up
			//when we are in a screen like the main menu
			if (DorvinoGame.CurrentGame == null)
				return true;

			// With no required flag the item is unlocked. Otherwise the current game's world flags
			// decide.
			if (string.IsNullOrEmpty(RequiredWorldFlag))
				return true;

			return DorvinoGame.CurrentGame.WorldFlags.HasFlag(RequiredWorldFlag);
		}
	}
}
