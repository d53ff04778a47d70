/*
 * Fills a details panel for one weapon: thumbnail, name, a hammer or tool type label, extra
 * description, and one cell per ore, forged enhancement and forged rune. ResetMenu is the entry
 * point. It stores the delegate and weapon, binds the cancel prompt to the player, rebuilds the
 * enhancement cells and then writes the text fields. Closing, through the prompt or the click
 * handler, goes to the stored delegate, so ResetMenu must run before a close can be handled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.items;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.ui;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game
{
    public class WeaponDetailsMenuManager : MonoBehaviour
    {
        [Header("Action Prompts")]
        public ControllerAwarePrompt CancelActionPrompt;

        [Header("Containers")]
        public GameObject EnhancementSlotsContainer;
        public GameObject ItemEnhancementCell;
        public GameObject ItemEnhancementDefinitionCell;

        [Header("Item Details")]
        public Image SelectedItemThumbnail;
        public TextMeshProUGUI SelectedItemNameText;
        public TextMeshProUGUI SelectedItemTypeText;
        public TextMeshProUGUI SelectedItemDescriptionText;

        /// <summary>
        /// Set by ResetMenu and used to hide this screen on close.
        /// </summary>
        private DetailsScreenDelegate detailsScreenDelegate;
        private Weapon currentWeapon;

        private void Start()
        {
            // The cancel prompt's user action closes the details.
            CancelActionPrompt.OnUserAction += OnCloseDetails;
        }

        private void Destroy()
        {
            // Removes the handler registered in Start.
            CancelActionPrompt.OnUserAction -= OnCloseDetails;
        }

        private void OnCloseDetails(ControllerAwarePrompt sender)
        {
            detailsScreenDelegate.HideDetailsScreen();
        }

        public void OnCloseDetailsClicked()
        {
            // Passes a null sender; OnCloseDetails does not read it.
            OnCloseDetails(null);
        }

        public void ResetMenu(DetailsScreenDelegate detailsScreenDelegate, Weapon weapon, PlayerController playerController)
        {
            this.detailsScreenDelegate = detailsScreenDelegate;
            currentWeapon = weapon;
            CancelActionPrompt.SetPlayerController(playerController, 0f);
            AddWeaponEnhancementsDescriptions();
            UpdateWeaponDescription();
        }

        private void UpdateWeaponDescription()
        {
            SelectedItemThumbnail.sprite = currentWeapon.UISprite;
            SelectedItemNameText.text = currentWeapon.DisplayName;

            // Primary weapons are labelled as hammers and every other type as a tool.
            if (currentWeapon.Definition.WeaponType == WeaponType.Primary)
            {
                SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Hammer");
            }
            else
            {
                SelectedItemTypeText.text = LocalizedStrings.GetString("Inventory.ItemType.Tool");
            }

            SelectedItemDescriptionText.text = currentWeapon.ExtraDescriptionText;
        }

        private void AddWeaponEnhancementsDescriptions()
        {
            // Remove the existing list.
            foreach (Transform child in EnhancementSlotsContainer.transform)
            {
                Destroy(child.gameObject);
            }

            // The ore cell comes first. It is the only cell given the weapon's name id, so its
            // hint is worded for that weapon.
            Item weaponOre = Globals.Content.Items.GetById(currentWeapon.Data.OreId);

            if (weaponOre != null)
            {
                CreateWeaponEhancementCell(weaponOre, currentWeapon.Definition.GetNameId());
            }

            // Add the forged enhancements.
            foreach (string enhancementItem in currentWeapon.Data.ForgedEnhancements)
            {
                // Ids not found in the content library are skipped without a cell. Forged
                // enhancements come before forged runes.
                Item weaponOreEnhancement = Globals.Content.Items.GetById(enhancementItem);

                if (weaponOreEnhancement != null)
                {
                    CreateWeaponEhancementCell(weaponOreEnhancement);
                }
            }

            // Add the forged runes.
            foreach (string enhancementItem in currentWeapon.Data.ForgedRunes)
            {
                Item weaponruneEnhancement = Globals.Content.Items.GetById(enhancementItem);

                if (weaponruneEnhancement != null)
                {
                    CreateWeaponEhancementCell(weaponruneEnhancement);
                }
            }
        }

        private void CreateWeaponEhancementCell(Item itemData, string weaponId = null)
        {
            // Create cell
            GameObject cellGO = Instantiate(ItemEnhancementDefinitionCell);
            cellGO.transform.SetParent(EnhancementSlotsContainer.transform, false);

            EhancementProperty cellValues = cellGO.GetComponent<EhancementProperty>();
            cellValues.EnhancementThumbnail.enabled = true;
            cellValues.EnhancementThumbnail.sprite = itemData.UISprite;
            // A weapon id selects the weapon-specific hint; without one the item's general hint is
            // used.
            cellValues.EnhancementDescription.text = weaponId != null ? itemData.GetWeaponisedDisplayHint(weaponId) : itemData.DisplayHint;
        }
    }
}
