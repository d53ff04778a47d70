/*
 * A perk card that shows one charm choice from a dialogue. SetChoiceData fills its thumbnail,
 * personality icon and localized texts from that choice. Trigger passes the stored choice to the
 * CharmSelectionManager, but only when the manager allows it. A successful Trigger sets
 * ChoiceMade. After that, Selected, Deselected and the mouse handlers all return early, so the
 * card keeps whatever highlight it had when picked.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using dorvino.code.engine.UI.menus;
using dorvino.code.game.scriptableobjects;

public class UINavigationElementCharmCard : UINavigationElement
{
    public GameObject HighlightBlur;
    public GameObject ForegroundSelectedOverlay;
    public Image PersonalityIcon;
    public CharmSelectionManager SelectionManager;
    public Image CharmThumbnail;

    [HideInInspector]
    public bool ChoiceMade = false;
    private RaltenexDialogueChoice choiceData;

    public void SetChoiceData(RaltenexDialogueChoice choiceData)
    {
        this.choiceData = choiceData;
        // Precondition: choiceData.Data must be a PerkChoiceData. Because this uses an as cast,
        // any other type gives null here.
        PerkChoiceData perkChoiceData = choiceData.Data as PerkChoiceData;
        PersonalCharmDefinition perkData = perkChoiceData.Choice;

        CharmThumbnail.sprite = perkData.CardThumbnail;
        PersonalityIcon.sprite = perkData.GetPersonalityIcon();

        // Each text key is set only when its text field exists, so cards built without a name or
        // description field still fill.
        if(DisplayedText != null)
        {
            SetTextKey(perkData.GetDisplayNameTerm());
        }
        if(DisplayedSecondaryText != null)
        {
            SetSecondaryTextKey(perkData.GetDescriptionTerm());
        }
    }
    public override void Selected()
    {
        if (ChoiceMade)
            return;
        base.Selected();

        HighlightBlur.SetActive(true);
        ForegroundSelectedOverlay.SetActive(true);
    }

    public override void Deselected()
    {
        if (ChoiceMade)
            return;
        base.Deselected();

        HighlightBlur.SetActive(false);
        ForegroundSelectedOverlay.SetActive(false);
    }


    public void OnMouseExit()
    {
        if (ChoiceMade)
            return;
        if (NavController)
        {
            // Leaving the card resets the controller's navigation data instead of calling
            // Deselected, so the highlight stays until navigation changes it.
            NavController.ResetNavigationData();
        }
    }

    public void OnMouseOver()
    {
        if (ChoiceMade)
            return;
        if (NavController)
        {
            NavController.UpadeUIForMouseOverSelection();
            NavController.UpdateCurrentIndexWithElement(this);
        }
        Selected();
    }

    public override void Trigger()
    {
        // When the manager refuses, nothing changes and the card stays selectable.
        if(SelectionManager.CanMakeChoice())
        {
            base.Trigger();
            // ChoiceMade is set before the manager is told, so the card is already frozen when
            // ChoiceSelected runs.
            ChoiceMade = true;
            SelectionManager.ChoiceSelected(choiceData);
        }
    }
}
