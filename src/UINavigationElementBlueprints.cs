/*
 * One navigation row of five blueprint buttons, where CurrentSubcategoryIndex marks the
 * highlighted one by giving its Image alpha 1 while the others are set to 0. Moving hides the old
 * button, steps the index, clamps or wraps it in ValidateIndex, selects the new Button, shows it,
 * and sends its description through OnUpdateBlueprintDescription. Deselecting hides the current
 * button and resets the index to 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UINavigationElementBlueprints : UINavigationElement
{
    public delegate void UpdateBlueprintDescription(string description);

    public bool ElementsAreLoopable;
    public List<Button> BlueprintsButtons;
    /// <summary>
    /// Matched to BlueprintsButtons by index; both lists need at least five entries, because
    /// ValidateIndex allows indexes 0 to 4.
    /// </summary>
    public List<string> BlueprintsDescriptions;

    public event UpdateBlueprintDescription OnUpdateBlueprintDescription;

    public override void PreviousOption()
    {
        HideShowButtonAtIndex(CurrentSubcategoryIndex, true);

        CurrentSubcategoryIndex--;

        ValidateIndex();

        BlueprintsButtons[CurrentSubcategoryIndex].Select();

        HideShowButtonAtIndex(CurrentSubcategoryIndex, false);
        // Needs at least one subscriber, since the event is invoked without a null check.
        OnUpdateBlueprintDescription(BlueprintsDescriptions[CurrentSubcategoryIndex]);
    }

    public override void NextOption()
    {
        HideShowButtonAtIndex(CurrentSubcategoryIndex, true);

        CurrentSubcategoryIndex++;

        ValidateIndex();

        BlueprintsButtons[CurrentSubcategoryIndex].Select();

        HideShowButtonAtIndex(CurrentSubcategoryIndex, false);

        OnUpdateBlueprintDescription(BlueprintsDescriptions[CurrentSubcategoryIndex]);
    }

    public override void Selected()
    {
        base.Selected();

        ValidateIndex();

        BlueprintsButtons[CurrentSubcategoryIndex].Select();

        HideShowButtonAtIndex(CurrentSubcategoryIndex, false);

        OnUpdateBlueprintDescription(BlueprintsDescriptions[CurrentSubcategoryIndex]);
    }

    public override void Deselected()
    {
        base.Deselected();
        HideShowButtonAtIndex(CurrentSubcategoryIndex, true);
        // Reset so the next Selected starts from the first button.
        CurrentSubcategoryIndex = 0;
    }

    private void HideShowButtonAtIndex(int buttonIndex, bool shouldHide)
    {
        Image buttonImage = BlueprintsButtons[buttonIndex].GetComponent<Image>();
        // Keeps the RGB values and sets alpha to 0 to hide or 1 to show.
        buttonImage.color = new Color(buttonImage.color.r, buttonImage.color.g, buttonImage.color.b, shouldHide ? 0 : 1);
    }

    /// <summary>
    /// Fixed range 0 to 4, independent of list sizes. Example: -1 becomes 4 when loopable, else 0;
    /// 5 becomes 0 when loopable, else 4.
    /// </summary>
    protected void ValidateIndex()
    {
        if (CurrentSubcategoryIndex < 0)
        {
            CurrentSubcategoryIndex = !ElementsAreLoopable ? 0 : 4;
        }
        else if (CurrentSubcategoryIndex >= 5)
        {
            CurrentSubcategoryIndex = !ElementsAreLoopable ? 4 : 0;
        }
    }
    /// <summary>
    /// The new index is only checked by ValidateIndex inside Selected, which corrects values
    /// outside 0 to 4.
    /// </summary>
    public void OnMouseOver(int buttonIndex)
    {
        HideShowButtonAtIndex(CurrentSubcategoryIndex, true);
        CurrentSubcategoryIndex = buttonIndex;

        if (NavController)
        {
            NavController.UpadeUIForMouseOverSelection();
            NavController.UpdateCurrentIndexWithElement(this);
        }

        Selected();
    }

    public void OnMouseExit()
    {
        // Only hides the highlight; the index and selected state are kept.
        HideShowButtonAtIndex(CurrentSubcategoryIndex, true);
    }
}
