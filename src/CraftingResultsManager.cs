/*
 * Fills the crafting result panel for a chosen weapon blueprint with its thumbnail, name, type
 * label, localized description and one cell per ore or enhancement. UpdateResultDescription fills
 * the panel and rebuilds the cells as ItemEnhancementDefinitionCell instances under
 * EnhancementSlotsContainer. SetDefaultResults empties the panel and shows the select-blueprint
 * warning again.
 */
using I2.Loc;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using dorvino.code.game;
using dorvino.code.game.items;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.user_data;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using dorvino.code.game.user_data.data;
using dorvino.code.game.ui;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;

public class CraftingResultsManager : MonoBehaviour
{
    [Header("Result")]
    public Image ResultThumbnail;
    public TextMeshProUGUI BlueprintName;
    public TextMeshProUGUI BlueprintType;
    public TextMeshProUGUI BlueprintDescription;
    public GameObject EnhancementSlotsContainer;
    public GameObject ItemEnhancementDefinitionCell;
    public GameObject SelectBlueprintWarning;

    public void SetDefaultResults()
    {
        ResultThumbnail.enabled = false;
        BlueprintName.text = string.Empty;
        BlueprintType.text = string.Empty;
        BlueprintDescription.text = string.Empty;
        // Unity's Destroy takes effect at the end of the frame, so the children stay in the
        // transform while this loop walks it.
        foreach (Transform child in EnhancementSlotsContainer.transform)
        {
            Destroy(child.gameObject);
        }
        SelectBlueprintWarning.gameObject.SetActive(true);
    }

    public void UpdateResultDescription(WeaponDefinition weaponDef, Item Ore_1, List<Item> enhancements)
    {
        SelectBlueprintWarning.gameObject.SetActive(false);
        string spriteId = weaponDef.GetBlueprintSpriteId();
        ContentLibrary contentLibrary = Globals.Instance.ContentLibrary;
        Sprite combinedSprite = contentLibrary.WeaponSprites.GetById(spriteId);
        // Primary weapons get the hammer label, and every other weapon type falls back to the tool
        // label.
        string weaponTypeKey = weaponDef.WeaponType == WeaponType.Primary ? "Inventory.ItemType.Hammer" : "Inventory.ItemType.Tool";


        ResultThumbnail.enabled = true;
        ResultThumbnail.sprite = combinedSprite;
        BlueprintName.text = weaponDef.GetDisplayName();
        BlueprintType.text = LocalizedStrings.GetString(weaponTypeKey);

        // The description is set through the Localize term rather than through the text itself.
        // Without that component the previous description text is left in place.
        Localize localizer = BlueprintDescription.GetComponent<Localize>();
        if (localizer)
        {
            localizer.SetTerm(weaponDef.GetDescriptionKey());
        }
        AddWeaponEnhancementsDescriptions(weaponDef, Ore_1, enhancements);

    }
    /// <summary>
    /// Rebuilds the cell list from scratch on each call: the ore comes first when present, then
    /// each enhancement in list order. enhancements must not be null, and an empty list adds no
    /// cells.
    /// </summary>
    private void AddWeaponEnhancementsDescriptions(WeaponDefinition weaponDef, Item Ore1, List<Item> enhancements)
    {

        // Clear out from previous  enhancements.
        foreach (Transform child in EnhancementSlotsContainer.transform)
        {
            Destroy(child.gameObject);
        }

        // Add base materials.
        if (Ore1 != null)
        {
            CreateWeaponEhancementCell(Ore1, weaponDef.GetNameId());
        }

        // Add optionals.
        foreach (Item item in enhancements)
        {
            CreateWeaponEhancementCell(item);
        }
    }

    private void CreateWeaponEhancementCell(Item representedItem, string weaponId = null)
    {
        GameObject newSlot = Instantiate(ItemEnhancementDefinitionCell);
        // Passing false keeps the prefab's local layout instead of preserving its world position
        // under the new parent.
        newSlot.transform.SetParent(EnhancementSlotsContainer.transform, false);
        EhancementProperty dataSlot = newSlot.GetComponent<EhancementProperty>();
        dataSlot.EnhancementThumbnail.enabled = true;
        dataSlot.EnhancementThumbnail.sprite = representedItem.UISprite;
        // Only the ore passes a weapon id, so it shows a hint worded for this weapon, while
        // enhancements show their plain hint.
        dataSlot.EnhancementDescription.text = weaponId != null ? representedItem.GetWeaponisedDisplayHint(weaponId) : representedItem.DisplayHint;
    }
}
