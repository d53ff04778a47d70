/*
 * A charm cell in a selectable list. It tints its background on selection and raises events when
 * it is selected or deselected. It follows mouse hover only when the mouse was the last active
 * Rewired controller. Start caches the RectTransform and its starting size. While isResizing is
 * true, Update asks Unity to rebuild the parent layout every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using TMPro;

public class UINavigationElementCharm : UINavigationElement
{
    public Color BackgroundSelectedColor;
    public Color BackgroundDeselectedColor;
    public Image CharmThumbnail;
    public RectTransform LayoutGroupRect;

    public delegate void CellSelected(UINavigationElementCharm cell);
    public delegate void CellDeselected(UINavigationElementCharm cell);

    public event CellSelected OnCellSelected;
    public event CellDeselected OnCellDeselected;

    Vector2 initialSize;
    RectTransform rectTransform;
    bool isResizing = false;
    public float SizeIncrease = 1.5f;

    public void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        initialSize = rectTransform.sizeDelta;
    }
    private void Update()
    {
        // Marking LayoutGroupRect each frame keeps the parent group arranging siblings while the
        // flag is true. The null check skips cells that have no group assigned.
        if (isResizing && LayoutGroupRect)
        {
            LayoutRebuilder.MarkLayoutForRebuild(LayoutGroupRect);
        }
    }

    public override void Deselected()
    {
        base.Deselected();

        BackgroundImage.color = BackgroundDeselectedColor;

        OnCellDeselected?.Invoke(this);
    }

    public override void Selected()
    {
        base.Selected();

        BackgroundImage.color = BackgroundSelectedColor;

        OnCellSelected?.Invoke(this);
    }

    public void OnMouseEnter()
    {
        // Hover is ignored unless Rewired last saw the mouse active. This way a resting cursor
        // does not override a selection made with a gamepad or keyboard.
        var lastActiveController = ReInput.controllers.GetLastActiveController();

        if (lastActiveController.type != ControllerType.Mouse)
            return;

        // The nav controller's current index is moved to this cell before Selected raises
        // OnCellSelected.
        if (NavController)
        {
            NavController.UpadeUIForMouseOverSelection();
            NavController.UpdateCurrentIndexWithElement(this);
        }

        Selected();
    }

    public void OnMouseExit()
    {
        var lastActiveController = ReInput.controllers.GetLastActiveController();

        // The same check means a mouse exit during gamepad use leaves the selection untouched.
        if (lastActiveController.type != ControllerType.Mouse)
            return;

        Deselected();
    }
}
