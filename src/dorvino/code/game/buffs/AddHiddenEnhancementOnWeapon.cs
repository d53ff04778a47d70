/*
 * Adds an enhancement to the player's hammer or tool whenever the equipped one has the configured
 * weapon ID. OnApply builds both callbacks and checks both equipped slots right away. After that,
 * each Update buff event drains persistent HammerChanged and SecondaryWeaponChanged events into
 * the callbacks. The callbacks recheck the matching slot, so a weapon equipped later also gets the
 * enhancement. On removal the inventory is asked to strip the enhancement for that weapon ID.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Add Hidden Enhancement")]
    class AddHiddenEnhancementOnWeapon : BuffEffect
    {
        /// <summary>
        /// Compared with the equipped item's Id in every check, so only exact matches are upgraded.
        /// </summary>
        [Strings.DorvinoProperty("dorvino.code.game.Strings+WeaponId.Values")]
        public string WeaponTypeToUpgrade;
        public string EnhancementToBeAdded;
        DorvinoBusSystem.FrameEventCallback AddHammerEnhancement_cb;
        DorvinoBusSystem.FrameEventCallback AddSecondaryWeaponEnhancement_cb;
        
        // This is id to make sure we only register one listener per buff type, not for each buff we add to enemies
        string uniqueName = "AddHiddenEnhancementOnWeapon";
        
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            AddHammerEnhancement_cb = AddHammerEnhancement;
            AddSecondaryWeaponEnhancement_cb = AddSecondaryWeaponEnhancement;
            
            base.OnApply(buffTarget, buffDuration);

            var hammer = DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer;
            if (hammer != null)
            {
                if (hammer.Id == WeaponTypeToUpgrade)
                {
                    // Goes into BuffEnhancements, a separate list from the ForgedEnhancements used
                    // for hammers elsewhere.
                    hammer.Data.BuffEnhancements.Add(EnhancementToBeAdded);
                }
            }
            
            var tool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
            if (tool != null)
            {
                if (tool.Id == WeaponTypeToUpgrade)
                {
                    tool.Data.BuffEnhancements.Add(EnhancementToBeAdded);
                }
            }
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            switch (eventId)
            {
                case BuffEvent.Update:
                    Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HammerChanged, uniqueName, AddHammerEnhancement_cb);
                    // Both event kinds share the same uniqueName key but are given separate
                    // callbacks.
                    Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.SecondaryWeaponChanged, uniqueName, AddSecondaryWeaponEnhancement_cb);
                    break;
            }
        }

        /// <summary>
        /// Runs once per delivered event and calls Add whenever the current tool's Id matches; the
        /// event arguments are not read.
        /// </summary>
        private void AddSecondaryWeaponEnhancement(DorvinoEventArgs eventArgs)
        {
            var tool = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
            if (tool != null)
            {
                if (tool.Id == WeaponTypeToUpgrade)
                {
                    tool.Data.BuffEnhancements.Add(EnhancementToBeAdded);
                }
            }
        }

        private void AddHammerEnhancement(DorvinoEventArgs eventArgs)
        {
            var hammer = DorvinoGame.CurrentGame.Player.Inventory.EquippedHammer;
            if (hammer != null)
            {
                if (hammer.Id == WeaponTypeToUpgrade)
                {
                    hammer.Data.BuffEnhancements.Add(EnhancementToBeAdded);
                }
            }
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);

            // Removal goes through the inventory with both IDs rather than through the currently
            // equipped items.
            DorvinoGame.CurrentGame.Player.Inventory.RemoveBuffEnhacement(EnhancementToBeAdded, WeaponTypeToUpgrade);
        }
    }
}
