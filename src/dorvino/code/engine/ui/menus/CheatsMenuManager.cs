/*
 * Debug cheat actions, mostly meant to be bound to buttons of a show/hide menu screen. Each action
 * reaches game state through the global singletons (DorvinoGame, Globals) and the player
 * controller's entity, changes stats, inventory, flags or settings, and usually shows a floating
 * notification at the player's position. While the close-up camera setting is on, OnUpdate reads
 * the keypad every frame and reapplies the zoom multiplier. Several actions reuse others.
 * PopulateInventory calls AddHammers, AddTools and AddGold, and UnlockTools calls UnlockRunes. The
 * demo-mode and reset actions close the menu, re-add the main menu and then reload or reset data
 * through the director.
 */
using System.Collections.Generic;

using I2.Loc;

using TMPro;
using UnityEngine;

using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.items;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.user_data;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

using DorvinoScreenManagement;

using ProCamera2D = Com.LuisPedroFonseca.ProCamera2D;

namespace dorvino.code.engine.ui.menus
{
    /// <summary>
    /// Inspector-editable entry pairing an item id with a charge count, defaulting to 1 charge.
    /// </summary>
    [System.Serializable]
    public class ItemToBeAdded
    {
        public string ItemId;
        public int Charges = 1;
    }

    public class CheatsMenuManager : DorvinoShowHideScreenManager
    {
        public GameObject BackIndicator;
        public GameObject SelectIndicator;

        [Header("Adjust cheats")]
        public List<ItemToBeAdded> ListOfItems;

        /// <summary>
        /// Deltas posted by AddGold for coins and body parts respectively.
        /// </summary>
        public int GoldToBeAdded = 100;
        public int BodyPartsToBeAdded = 100;

        public List<string> ListOfTalismans;
        public List<string> ListOfOres;
        public List<string> ListOfEnhancements;
        /// <summary>
        /// Zoom multiplier for the close-up camera, stepped by 0.1 with the keypad and applied in
        /// OnUpdate.
        /// </summary>
        public float CloseUpCameraMultiplier = 1;
        public TextMeshProUGUI closeupCameraText;

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // The multiplier and camera size are reapplied every frame while the setting is on,
            // not only when a key is pressed. UpdateScreenSize with duration 0 makes the change
            // immediate.
            if (DorvinoGame.MetaData.Settings.UseCloseUpCamera)
            {
                if (Input.GetKeyDown(KeyCode.KeypadPlus))
                {
                    // For example, three KeypadPlus presses from 1 give about 1.3, shown as
                    // "CloseUp Camera: 1.3x" (floating-point steps may print extra digits).
                    CloseUpCameraMultiplier += 0.1f;
                }

                if (Input.GetKeyDown(KeyCode.KeypadMinus))
                {
                    CloseUpCameraMultiplier -= 0.1f;
                }

                ProCamera2D.ProCamera2D.Instance.UniversalOrthographicZoomMultiplier = CloseUpCameraMultiplier;
                ProCamera2D.ProCamera2D.Instance.UpdateScreenSize(Globals.Instance.GameFeelTweakables.DefaultInGameCameraSize, 0, ProCamera2D.EaseType.EaseInOut);
                if (closeupCameraText != null)
                {
                    closeupCameraText.text = "CloseUp Camera: " + CloseUpCameraMultiplier + "x";
                }
            }
            else
            {
                if (closeupCameraText != null)
                {
                    closeupCameraText.text = "CloseUp Camera: disabled";
                }
            }
        }

        protected override void OnMenuAdded(DorvinoEventArgs eventArgs)
        {
            base.OnMenuAdded(eventArgs);
            // Prompts are refreshed each time the menu is added, so the back and select indicators
            // match the current input.
            UpdatePrompts(new GameObject[] { BackIndicator, SelectIndicator });
        }

        public void GodModeToggle()
        {
            CharacterStats pCharacter = playerController.Entity.GetComponent<CharacterStats>();
            pCharacter.GodMode = !pCharacter.GodMode;
            // Willpower is restored whether god mode was just switched on or off.
            pCharacter.RecoverWillpower(999);

            Globals.Instance.GameActions.ShowNotification(playerController.Entity.transform.position, "God: " + pCharacter.GodMode.ToString());
        }

        public void OneShotKill()
        {
            string mod_source_id = "oneshot_kill";

            CharacterStats pCharacter = playerController.Entity.GetComponent<CharacterStats>();
            // Presence of a modifier with this source id is the toggle state. Missing means add
            // it, present means remove it.
            StatMod statMod = pCharacter.StatModifiers.Find(x => x.Source_id == mod_source_id);
            if (statMod == null)
            {
                pCharacter.AddStatMod(mod_source_id, Stat.Damage, 1, 99999f);
            }
            else
            {
                pCharacter.RemoveStatMod(mod_source_id);
            }

            // Uses the state read before the toggle: no modifier found means one was just added,
            // so the notification reads "on".
            string value = statMod != null ? "off" : "on";
            Globals.Instance.GameActions.ShowNotification(playerController.Entity.transform.position, "One-shot: " + value);
        }

        public void AddBadLuck()
        {
            CharacterStats pCharacter = playerController.Entity.GetComponent<CharacterStats>();
            pCharacter.IncreaseBadLuck(13, "Undefined");

            Globals.Instance.GameActions.ShowNotification(playerController.Entity.transform.position, "+ bad luck");
        }

        public void AddXP()
        {
            CharacterStats pCharacter = playerController.Entity.GetComponent<CharacterStats>();
            pCharacter.AddXP(999);

            Globals.Instance.GameActions.ShowNotification(playerController.Entity.transform.position, "+ xp");
        }

        public void ToggleUI()
        {
            DorvinoGame.MetaData.Settings.IsUIHidden = !DorvinoGame.MetaData.Settings.IsUIHidden;
        }

        public void AddGold()
        {
            // Add the gold.
            playerController.Entity.PostSelfEvent((int)DorvinoEvents.CoinsChanged, new CoinsChangedEventArgs() { CoinsDelta = GoldToBeAdded });

            // add the Body Parts
            playerController.Entity.PostSelfEvent((int)DorvinoEvents.BodyPartsChanged, new BodyPartsChangedEventArgs() { BodyPartsDelta = BodyPartsToBeAdded});
        }

        public void PopulateInventory()
        {
            // Add some consumables
            foreach (Item item in Globals.Instance.ContentLibrary.Items.Items)
            {
                // Items whose name contains "body_part" or starts with "rune_" are skipped.
                // ClearItems uses the same filter, so it removes what this loop adds.
                if (item.name.Contains("body_part"))
                {
                    continue;
                }

                if (item.name.StartsWith("rune_"))
                {
                    continue;
                }

                // Three of every remaining content-library item are added.
                DorvinoGame.CurrentGame.Player.Inventory.AddItem(item.name , 3, true);
            }

            // The gold call at the end also adds body parts.
            AddHammers();
            AddTools();
            Globals.Instance.GameActions.ShowNotification(playerController.Entity.transform.position, "+ items");

            AddGold();
        }

        public void AddHammers()
        {
            Entity doer = Globals.Instance.CurentGameState.GetPlayer(0).Entity;

            Inventory playerInventory = DorvinoGame.CurrentGame.Player.Inventory;
            // One hammer for each of the six ore variants, starting with "ore_none".
            playerInventory.AddWeapon(doer, new WeaponData("hammer", "ore_none"), false);
            playerInventory.AddWeapon(doer, new WeaponData("hammer", "ore_iron"), false);
            playerInventory.AddWeapon(doer, new WeaponData("hammer", "ore_bronze"), false);
            playerInventory.AddWeapon(doer, new WeaponData("hammer", "ore_copper"), false);
            playerInventory.AddWeapon(doer, new WeaponData("hammer", "ore_silver"), false);
            playerInventory.AddWeapon(doer, new WeaponData("hammer", "ore_gold"), false);

            // This covers every hammer in the inventory, including ones owned before this call.
            // Each breakable hammer has a 50% chance of starting durability and otherwise gets 5.
            // Every hammer also gets random enhancements.
            foreach (Weapon hammer in playerInventory.Hammers)
            {
                if (hammer.Data.CanBreak())
                {
                    hammer.Data.Durability = !MathHelpers.Chance01(0.5f) ? hammer.Data.StartingDurability : 5;
                }

                playerInventory.AddRandomHammerEnhancements(hammer.Data);
            }
        }

        public void ClearItems()
        {
            Entity doer = Globals.Instance.CurentGameState.GetPlayer(0).Entity;

            // Returns without changes when player 0 has no entity.
            if (doer == null)
            {
                return;
            }

            foreach (Item item in Globals.Instance.ContentLibrary.Items.Items)
            {
                if (item.name.Contains("body_part"))
                {
                    continue;
                }

                if (item.name.StartsWith("rune_"))
                {
                    continue;
                }

                InventoryData.InventoryItem existingItem = DorvinoGame.CurrentGame.Player.Inventory.GetInventoryItem(item.name);

                if (existingItem != null)
                {
                    // Removes the entry's whole count, so the item is cleared entirely rather than
                    // decremented.
                    DorvinoGame.CurrentGame.Player.Inventory.RemoveItem(existingItem.ItemId, doer, existingItem.Count);
                }
            }
        }

        public void AddTools()
        {
            Entity doer = Globals.Instance.CurentGameState.GetPlayer(0).Entity;
            Inventory playerInventory = DorvinoGame.CurrentGame.Player.Inventory;

            foreach (WeaponDefinition weaponDefinition in Globals.Instance.ContentLibrary.Weapons.Items)
            {
                // Every weapon definition except "hammer" counts as a tool here. Each gets the
                // same six ore variants AddHammers uses.
                if (weaponDefinition.name != "hammer")
                {
                    playerInventory.AddWeapon(doer, new WeaponData(weaponDefinition.name, "ore_none"), false);
                    playerInventory.AddWeapon(doer, new WeaponData(weaponDefinition.name, "ore_iron"), false);
                    playerInventory.AddWeapon(doer, new WeaponData(weaponDefinition.name, "ore_bronze"), false);
                    playerInventory.AddWeapon(doer, new WeaponData(weaponDefinition.name, "ore_copper"), false);
                    playerInventory.AddWeapon(doer, new WeaponData(weaponDefinition.name, "ore_silver"), false);
                    playerInventory.AddWeapon(doer, new WeaponData(weaponDefinition.name, "ore_gold"), false);
                }
            }

            // Durability defaults to one below starting. Then 30% of tools drop to 5, and 30% of
            // the remaining 70% (21% overall) go back to full. That leaves 49% at starting minus
            // one. All tools in the inventory are affected, not only the ones just added.
            foreach (Weapon tool in playerInventory.Tools)
            {
                tool.Data.Durability = tool.Data.StartingDurability - 1;

                if (MathHelpers.Chance01(0.3f))
                {
                    tool.Data.Durability = 5;
                }
                else if (MathHelpers.Chance01(0.3f))
                {
                    tool.Data.Durability = tool.Data.StartingDurability;
                }
            }
        }

        public void UnlockTools()
        {
            foreach (WeaponDefinition weaponDefinition in Globals.Instance.ContentLibrary.Weapons.Items)
            {
                string unlockFlag = weaponDefinition.GetUnlockFlag();
                // Sets each weapon's unlock flag to "true" as a world flag of the current game.
                DorvinoGame.CurrentGame.WorldFlags.InitializeFlag(unlockFlag, "true");
            }

            Globals.Instance.GameActions.ShowNotification(playerController.Entity.transform.position, "+ tools unlock");

            UnlockRunes();
        }

        public void UnlockRunes()
        {
            foreach (EnhancementDefinition runes in Globals.Instance.ContentLibrary.Enhancements.Items)
            {
                // An enhancement is unlocked as a rune when "rune_" appears anywhere in its name,
                // not only at the start.
                if (runes.name.Contains("rune_"))
                {
                    DorvinoGame.CurrentGame.Player.Runes.UnlockRune(runes.name);
                }
            }

            Globals.Instance.GameActions.ShowNotification(playerController.Entity.transform.position, "+ runes unock");
        }

        public void UnlockRampageChallenges()
        {
            // rampage
            DorvinoGame.CurrentGame.Narrative.StartQuest("challenge_rampage");
            // The quest is started first, then one enabled flag per region is set on it. The loot
            // challenge below follows the same pattern.
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag("challenge_rampage", "forest.rampage.enabled", "true");
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag("challenge_rampage", "farms.rampage.enabled", "true");
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag("challenge_rampage", "swamp.rampage.enabled", "true");
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag("challenge_rampage", "winter.rampage.enabled", "true");
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag("challenge_rampage", "deadwoods.rampage.enabled", "true");

            Globals.Instance.GameActions.ShowNotification(playerController.Entity.transform.position, "+ rampage unlock");

            // loot
            DorvinoGame.CurrentGame.Narrative.StartQuest("challenge_loot");
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag("challenge_loot", "forest.loot.enabled", "true");
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag("challenge_loot", "farms.loot.enabled", "true");
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag("challenge_loot", "swamp.loot.enabled", "true");
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag("challenge_loot", "winter.loot.enabled", "true");
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag("challenge_loot", "deadwoods.loot.enabled", "true");

            Globals.Instance.GameActions.ShowNotification(playerController.Entity.transform.position, "+ loot unlock");
        }

        public void ToggleCloseupCamera()
        {
            if (DorvinoGame.MetaData != null)
            {
                DorvinoGame.MetaData.Settings.UseCloseUpCamera = !DorvinoGame.MetaData.Settings.UseCloseUpCamera;
            }

            Globals.Instance.GameActions.ShowNotification(playerController.Entity.transform.position, "Close UpCam: " + DorvinoGame.MetaData.Settings.UseCloseUpCamera.ToString());
        }

        public void ToggleLocHelpers()
        {
            if (DorvinoGame.MetaData != null)
            {
                DorvinoGame.MetaData.Settings.ShowLocHelpers = !DorvinoGame.MetaData.Settings.ShowLocHelpers;
            }

            Globals.Instance.GameActions.ShowNotification(playerController.Entity.transform.position, "LOC Helpers: " + DorvinoGame.MetaData.Settings.ShowLocHelpers.ToString());
        }

        public void ToggleLocKeys()
        {
            // Switches the localization manager between translated text and raw keys.
            LocalizationManager.ForceShowKeysOnly = !LocalizationManager.ForceShowKeysOnly;

            Globals.Instance.GameActions.ShowNotification(playerController.Entity.transform.position, "LOC Keys: " + LocalizationManager.ForceShowKeysOnly.ToString());
        }

        public void ToggleModeMode()
        {
            // Toggles demo mode and persists the settings before the save reload below, so the
            // reload sees the new mode.
            if (DorvinoGame.MetaData != null)
            {
                DorvinoGame.MetaData.Settings.IsDemoMode = !DorvinoGame.MetaData.Settings.IsDemoMode;

                DorvinoGame.MetaData.SaveSettingsData(false, true);
            }

            // Order matters: close this menu, post the main menu request, remove the main menu
            // entry from the screen stack, then reload the active save.
            CloseMenu();

            // Load the title screen.
            Globals.Instance.Events.PostPersistentEvent((int)DorvinoEvents.AddMenu, new UIRequestedEventArgs() { MenuName = "main_menu" });

            ScreenManagementGlobals.ScreenStack.Remove(ScreenIds.GetScreen("main_menu"));

            // reload save
            DorvinoGame.Director.LoadActiveSaveGame();
        }

        public void ResetGameData()
        {
            CloseMenu();

            // Load the title screen.
            Globals.Instance.Events.PostPersistentEvent((int)DorvinoEvents.AddMenu, new UIRequestedEventArgs() { MenuName = "main_menu" });

            ScreenManagementGlobals.ScreenStack.Remove(ScreenIds.GetScreen("main_menu"));

            // Uses the same close-and-return-to-main-menu sequence as the demo toggle, then asks
            // the director to reset data instead of reloading.
            DorvinoGame.Director.MenuResetData();
        }

        public void BuyDLCLeshy()
        {
            if (DorvinoGame.MetaData != null)
            {
                // Flips the ownership flag and saves it, so the changed DLC state persists across
                // sessions.
                DorvinoGame.MetaData.Settings.HasBoughtDLCLeshy = !DorvinoGame.MetaData.Settings.HasBoughtDLCLeshy;
            }

            DorvinoGame.MetaData.SaveSettingsData(false, true);

            Globals.Instance.GameActions.ShowNotification(playerController.Entity.transform.position, "Leshy DLC Bought: " + DorvinoGame.MetaData.Settings.HasBoughtDLCLeshy.ToString());
        }

        public void BuyDLCOnki()
        {
            if (DorvinoGame.MetaData != null)
            {
                DorvinoGame.MetaData.Settings.HasBoughtDLCOnionKingdom = !DorvinoGame.MetaData.Settings.HasBoughtDLCOnionKingdom;
            }

            DorvinoGame.MetaData.SaveSettingsData(false, true);

            Globals.Instance.GameActions.ShowNotification(playerController.Entity.transform.position, "Onion Kingdom DLC Bought: " + DorvinoGame.MetaData.Settings.HasBoughtDLCOnionKingdom.ToString());
        }
    }
}
