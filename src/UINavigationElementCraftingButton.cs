/*
 * A crafting-screen button that passes selection, deselection and mouse clicks to subscribers
 * through events. When interactable, it swaps its background sprite on hover. Trigger is
 * overridden with an empty body, so the base trigger behaviour never runs for this button.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class UINavigationElementCraftingButton : UINavigationElement
{
    public delegate void CellSelected(UINavigationElementCraftingButton cell);
    public delegate void CellDeselected(UINavigationElementCraftingButton cell);
    public delegate void CellClicked(UINavigationElementCraftingButton cell);
    public delegate void CellTriggered(UINavigationElementCraftingButton cell);

    public event CellSelected OnCellSelected;
    public event CellDeselected OnCellDeselected;
    public event CellClicked OnCellClicked;
    public event CellTriggered OnCellTriggered;

    public override void Trigger()
    {
    }

    public override void Deselected()
    {
        base.Deselected();

        OnCellDeselected?.Invoke(this);
    }

    public override void Selected()
    {
        base.Selected();

        OnCellSelected?.Invoke(this);
    }


    /// <summary>
    /// Hover changes only the sprite and refreshes the controller. It does not call Selected, so
    /// OnCellSelected is not raised by the mouse.
    /// </summary>
    public void OnMouseEnter()
    {
        if(isInteractable)
        {
            if (NavController)
            {
                NavController.UpadeUIForMouseOverSelection();
            }
            if (BackgroundImage)
            {
                BackgroundImage.sprite = SelectedBackground;
            }
        }
    }

    public void OnMouseExit()
    {
        if (isInteractable)
        {
            if (NavController)
            {
                NavController.UpadeUIForMouseOverSelection();
            }
            if (BackgroundImage)
            {
                BackgroundImage.sprite = UnSelectedBackground;
            }
        }
    }

    /// <summary>
    /// The click event is raised whatever the value of isInteractable, so listeners must check that
    /// state themselves.
    /// </summary>
    public void OnMouseClick()
    {
        OnCellClicked?.Invoke(this);
    }
}
