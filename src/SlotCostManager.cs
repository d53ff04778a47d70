/*
 * Fills the crafting screen's top info panel for one slot kind and passes anvil-upgrade input on
 * to the crafting manager. ResetForSlotType stores the crafting manager and slot type, then picks
 * the enhancement or rune sprite and the localized texts. The controller prompt's action, the
 * click handler and the mouse-over and mouse-exit handlers all call the stored manager. None of
 * them does anything until ResetForSlotType has supplied a manager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game.behaviours;
using dorvino.code.game.ui;

public class SlotCostManager : MonoBehaviour
{
    [Header("Top Info")]
    public Image SlotThumbnail;
    public Sprite SlotTypeEnhancement;
    public Sprite SlotTypeRune;
    public TextMeshProUGUI SlotNameText;
    public TextMeshProUGUI SlotTypeText;
    public TextMeshProUGUI SlotDescriptionText;

    [Header("Prompts")] 
    public ControllerAwarePrompt AnvilUpgradesAction;

    private dorvino.code.game.ComponentType componentType;
    /// <summary>
    /// Set by ResetForSlotType and null before that call; every handler below checks for null.
    /// </summary>
    private dorvino.code.game.CraftingManager craftingManager;

    void Start()
    {
        // Subscribed in Start, so the prompt must be assigned before this object starts.
        AnvilUpgradesAction.OnUserAction += OnAnvilUpgradesAction;
    }

    private void Destroy()
    {
        AnvilUpgradesAction.OnUserAction -= OnAnvilUpgradesAction;
    }

    /// <summary>
    /// Entry point used when a slot is chosen. It must run before any anvil handler will act.
    /// </summary>
    public void ResetForSlotType(dorvino.code.game.ComponentType componentType, dorvino.code.game.CraftingManager craftingManager, PlayerController playerController)
    {
        this.craftingManager = craftingManager;
        this.componentType = componentType;
        UpdateForSlotType(componentType);
    }

    private void UpdateForSlotType(dorvino.code.game.ComponentType slotType)
    {
        // The three enhancement slots share one look and the three rune slots share another; both
        // use the same key for the type line. Any other value leaves the previous sprite and texts
        // unchanged.
        switch (slotType)
        {
            case dorvino.code.game.ComponentType.ComponentTypeEnhancement_1:
            case dorvino.code.game.ComponentType.ComponentTypeEnhancement_2:
            case dorvino.code.game.ComponentType.ComponentTypeEnhancement_3:
                SlotThumbnail.sprite = SlotTypeEnhancement;
                SlotNameText.text = dorvino.code.game.LocalizedStrings.GetString("UI.Crafting.SlotTypeEnhancementDescription.name");
                SlotTypeText.text = dorvino.code.game.LocalizedStrings.GetString("UI.Crafting.SlotTypeDescription.type");
                SlotDescriptionText.text = dorvino.code.game.LocalizedStrings.GetString("UI.Crafting.Enhancements.slot.desc");
                break;
            case dorvino.code.game.ComponentType.ComponentTypeRune_1:
            case dorvino.code.game.ComponentType.ComponentTypeRune_2:
            case dorvino.code.game.ComponentType.ComponentTypeRune_3:
                SlotThumbnail.sprite = SlotTypeRune;
                SlotNameText.text = dorvino.code.game.LocalizedStrings.GetString("UI.Crafting.SlotTypeRuneDescription.name");
                SlotTypeText.text = dorvino.code.game.LocalizedStrings.GetString("UI.Crafting.SlotTypeDescription.type");
                SlotDescriptionText.text = dorvino.code.game.LocalizedStrings.GetString("UI.Crafting.Rune.slot.desc");
                break;
        }
    }

    /// <summary>
    /// The sender is ignored. The prompt action and the click both make the same upgrade call.
    /// </summary>
    private void OnAnvilUpgradesAction(ControllerAwarePrompt sender)
    {
        if (craftingManager != null)
        {
            craftingManager.OnAnvilUpgrades();
        }
    }

    public void OnAnvilUpgradesClick()
    {
        if (craftingManager != null)
        {
            craftingManager.OnAnvilUpgrades();
        }
    }

    public void OnAnvilUpgradesMouseOver()
    {
        if (craftingManager != null)
        {
            craftingManager.OnAnvilUpgradesMouseOver();
        }
    }

    public void OnAnvilUpgradesMouseExit()
    {
        if (craftingManager != null)
        {
            craftingManager.OnAnvilUpgradesMouseExit();
        }
    }
}
