/*
 * Adds a durability bonus to crafted weapons, optionally limited to one ore. A Unity Update loop
 * drains pending CraftWeapon events under the name set on apply, and each event's weapon gets
 * durabilityModifier when applyOnlyForOre is None or matches the weapon's OreId.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.buffs.passives
{
    class DurabilityModifierBuff : BuffEffect
    {
        [DorvinoProperty("dorvino.code.game.Strings+Ores.Values")]
        public string applyOnlyForOre = Strings.Ores.None;

        public float durabilityModifier;
        Entity buffTarget;
        string UniqueName;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            // this.name is the GameObject's name, so the event name this passive uses comes from
            // how its object is named.
            UniqueName = this.name;
        }

        private void Update()
        {
            // Polling is skipped until the Globals instance exists.
            if (Globals.Instance)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.CraftWeapon, UniqueName, OnCraftWeapon);
            }
        }

        void OnCraftWeapon(DorvinoEventArgs eventArgs)
        {
            CraftWeaponEventArgs craftWeaponEventArgs = eventArgs as CraftWeaponEventArgs;

            bool applyDurabilityBonus = false;

            if (applyOnlyForOre != Strings.Ores.None)
            {
                if (craftWeaponEventArgs.Weapon.OreId == applyOnlyForOre)
                {
                    applyDurabilityBonus = true;
                }
            }
            else
            {
                applyDurabilityBonus = true;
            }

            if (applyDurabilityBonus)
            {
                craftWeaponEventArgs.Weapon.AddDurabilityBonus(durabilityModifier);
            }
        }
    }
}
