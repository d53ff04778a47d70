/*
 * Row of six material buttons that the player steps through with previous and next input or with
 * the mouse. CurrentSubcategoryIndex marks the current button, which is shown at full alpha, while
 * the button being left is faded to zero alpha. Each step hides the old button, moves the index,
 * corrects it with ValidateIndex, selects and shows the new button, and then raises
 * OnUpdateMaterialsDescription with the description at the same index. MaterialsButtons and
 * MaterialsDescriptions are read by the same index, from 0 to 5.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UINavigationElementMaterials : UINavigationElement
{
    public bool ElementsAreLoopable;

    public List<string> MaterialsDescriptions;

    public List<Button> MaterialsButtons;

    public List<GameObject> MaterialsQuantity;

    public delegate void UpdateMaterialDescription(string description);

    public event UpdateMaterialDescription OnUpdateMaterialsDescription;

    public override void PreviousOption()
    {
        HideShowButtonAtIndex(CurrentSubcategoryIndex, true);

        CurrentSubcategoryIndex -= 1;
        ValidateIndex();

        MaterialsButtons[CurrentSubcategoryIndex].Select();
        
        HideShowButtonAtIndex(CurrentSubcategoryIndex, false);

        OnUpdateMaterialsDescription(MaterialsDescriptions[CurrentSubcategoryIndex]);
    }

    public override void NextOption()
    {
        HideShowButtonAtIndex(CurrentSubcategoryIndex, true);

        CurrentSubcategoryIndex += 1;
        ValidateIndex();

        MaterialsButtons[CurrentSubcategoryIndex].Select();
        
        HideShowButtonAtIndex(CurrentSubcategoryIndex, false);

        OnUpdateMaterialsDescription(MaterialsDescriptions[CurrentSubcategoryIndex]);
    }

    public override void Selected()
    {
        base.Selected();

        ValidateIndex();

        MaterialsButtons[CurrentSubcategoryIndex].Select();
        
        HideShowButtonAtIndex(CurrentSubcategoryIndex, false);

        OnUpdateMaterialsDescription(MaterialsDescriptions[CurrentSubcategoryIndex]);
    }

    public override void Deselected()
    {
        base.Deselected();
        
        HideShowButtonAtIndex(CurrentSubcategoryIndex, true);

        // Resetting to 0 makes the next selection start at the first button.
        CurrentSubcategoryIndex = 0;
    }
    
    private void HideShowButtonAtIndex(int buttonIndex, bool shouldHide)
    {
        var buttonImage = MaterialsButtons[buttonIndex].GetComponent<Image>();
        // Only the alpha changes and the button's own RGB is kept, so hiding a button just fades
        // it to transparent.
        buttonImage.color = new Color(buttonImage.color.r, buttonImage.color.g, 
            buttonImage.color.b, shouldHide ? 0f : 1f);
    }

    /// <summary>
    /// The bounds are fixed at 0 and 5. Example: with looping on, -1 becomes 5 and 6 becomes 0;
    /// with it off, -1 becomes 0 and 6 becomes 5.
    /// </summary>
    protected void ValidateIndex()
    {
        if (CurrentSubcategoryIndex < 0)
        {
            CurrentSubcategoryIndex = !ElementsAreLoopable ? 0 : 5;
        }
        else if (CurrentSubcategoryIndex > 5)
        {
            CurrentSubcategoryIndex = !ElementsAreLoopable ? 5 : 0;
        }
    }

    public void OnMouseOver(int buttonIndex)
    {
        HideShowButtonAtIndex(CurrentSubcategoryIndex, true);
        CurrentSubcategoryIndex = buttonIndex;
        if ((bool)NavController)
        {
            NavController.UpadeUIForMouseOverSelection();
            NavController.UpdateCurrentIndexWithElement(this);
        }

        Selected();
    }

    public void OnMouseExit()
    {
        HideShowButtonAtIndex(CurrentSubcategoryIndex, true);
    }
}
