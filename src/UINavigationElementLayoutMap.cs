/*
 * Row in a control-binding list, tied to an input action through ActionName and Rewired map
 * references. Selected, Deselected and Trigger run the base behaviour first and then raise their
 * matching event with this cell, while a mouse click only raises OnCellClicked. Hovering swaps the
 * background sprite and, when UseBackgroundColor is set, its colour. KeyFound colours the label
 * according to whether a binding was found.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;

public class UINavigationElementLayoutMap : UINavigationElement
{
    public delegate void CellClicked(UINavigationElementLayoutMap cell);

    public delegate void CellDeselected(UINavigationElementLayoutMap cell);

    public delegate void CellSelected(UINavigationElementLayoutMap cell);

    public delegate void CellTriggered(UINavigationElementLayoutMap cell);

    public string ActionName;

    public Rewired.Pole AxisContribution;

    public MapType OriginalMap;

    public bool UseBackgroundColor;

    public Color SelectedBackgroundColor;

    public Color UnSelectedBackgroundColor;

    public Color KeyFoundTextColor;

    public Color KeyNotFoundColor;

    public TextMeshProUGUI Text;

    /// <summary>
    /// Hidden from the Inspector. This class only stores these binding references and never reads
    /// them itself.
    /// </summary>
    [HideInInspector] 
    public Rewired.ControllerMap ControllerMap;

    [HideInInspector] 
    public Rewired.ActionElementMap ActionElementMap;

    [HideInInspector] 
    public int ActionElementMapId;

    public event CellSelected OnCellSelected;

    public event CellDeselected OnCellDeselected;

    public event CellClicked OnCellClicked;
    
    public event CellTriggered OnCellTriggered;

    public override void Selected()
    {
        base.Selected();
        OnCellSelected?.Invoke(this);
    }

    public override void Deselected()
    {
        base.Deselected();
        OnCellDeselected?.Invoke(this);
    }

    public override void Trigger()
    {
        base.Trigger();
        OnCellTriggered?.Invoke(this);
    }

    public void OnMouseEnter()
    {
        if ((bool)BackgroundImage)
        {
            BackgroundImage.sprite = SelectedBackground;
        }

        // The colour is applied on top of the sprite swap above, so both change together when this
        // option is on.
        if (UseBackgroundColor)
        {
            BackgroundImage.color = SelectedBackgroundColor;
        }
    }

    public void OnMouseExit()
    {
        if ((bool)BackgroundImage)
        {
            BackgroundImage.sprite = UnSelectedBackground;
        }

        if (UseBackgroundColor)
        {
            BackgroundImage.color = UnSelectedBackgroundColor;
        }
    }

    public void OnMouseClick()
    {
        OnCellClicked?.Invoke(this);
    }

    public void KeyFound(bool found)
    {
        Text.color = !found ? KeyNotFoundColor : KeyFoundTextColor;
    }
}
