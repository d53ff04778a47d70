/*
 * Keeps the selected row of a scrolling options list in view and shows that row's hint text. Start
 * hooks the select and deselect callbacks of the elements the navigation controller holds at that
 * moment. Selecting a row stores its transform, turns auto-scroll back on and gives the wheel
 * focus. Each frame, Update moves the scroll position toward the selected row unless the user has
 * moved the wheel or slider, then clamps the position and copies it onto the slider. The first
 * LateUpdate snaps both the scroll view and the slider to the top.
 */
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using dorvino.code.game;
using dorvino.code.game.utils;

public class OptionsTableViewManager : TableViewManager
{
    [Header("Navigation Controllers")]
    public UINavigationController ItemsNavigationController;
    public Localize DisplayHintLocalize;

    /// <summary>
    /// Transform of the selected row. It is null from a deselect until the next select, and while
    /// it is null BringCellInView does not scroll.
    /// </summary>
    private Transform currentSelectedCell;

    public float AutoScrollSpeed = 3;
    /// <summary>
    /// Stays true until the first LateUpdate, so the list is snapped to the top once, after the
    /// first Update of that frame.
    /// </summary>
    private bool resetSliderPosition = true;

    private void Start()
    {
        // Turns auto-scroll on from the first frame; the base class starts with it off.
        SliderIsMoved = false;
        SetupCellCallbacks();
    }

    private void Update()
    {
        UpdateTableView();
        ScrollWheelUpdate();
    }

    private void LateUpdate()
    {
        if (resetSliderPosition)
        {
            resetSliderPosition = false;
            // In a ScrollRect, a vertical normalized position of 1 is the top of the content. The
            // slider is set as well so the two show the same position.
            TableScrollRect.verticalNormalizedPosition = 1;
            TableSlider.value = 1;
        }
    }
    
    private void SetupCellCallbacks()
    {
        // Only elements already in the list at Start get these callbacks. Elements added later are
        // not hooked here.
        foreach (var element in ItemsNavigationController.UIElements)
        {
            element.SelectedStateCallback += CellSelected;
            element.DeselectedStateCallback += CellDeselected;
        }
    }
    
    /// <summary>
    /// Same steps as the base class, but uses this class's own BringCellInView and does not hide
    /// the slider.
    /// </summary>
    protected override void UpdateTableView()
    {
        BringCellInView();
        ContainScroolViewInTableView();
        UpdateSliderPositionDependingOnContentSize();
    }
    
    public void BringCellInView()
    {
        if (ItemsNavigationController.UIElements.Count == 0 || currentSelectedCell == null || SliderIsMoved)
        {
            return;
        }
        
        currentCellRectTransform = currentSelectedCell.GetComponent<RectTransform> ();

        var parent = currentCellRectTransform.parent.GetComponent<RectTransform>();
        
        // Measures the row's edges downward from the table top, using the row's offset plus its
        // parent's offset. Example: row y -300, parent y 0, parent height 200, row height 40 gives
        // top = 300 - 100 - 20 = 180 and bottom = 300 + 20 = 320.
        var cellTop = Mathf.Abs(currentCellRectTransform.anchoredPosition.y) + Mathf.Abs(parent.anchoredPosition.y) - parent.rect.height / 2 - currentCellRectTransform.rect.height/2;
        var cellBottom = Mathf.Abs(currentCellRectTransform.anchoredPosition.y) + Mathf.Abs(parent.anchoredPosition.y) + currentCellRectTransform.rect.height/2;

        // Turns the edges into fractions of the table height, clamped to 0..1. With a table height
        // of 1000, the example above becomes 0.18 and 0.32.
        var cellTopClamped = Mathf.Clamp(cellTop / TableRectTransform.rect.height, 0, 1);
        var cellBottomClamped = Mathf.Clamp(cellBottom / TableRectTransform.rect.height, 0, 1);

        // The visible band as fractions of the table height. The upper bound comes from the top
        // offset; the lower bound is 1 minus the bottom offset's fraction.
        var normalizedOffsetUpper = Mathf.Clamp(Mathf.Abs(TableRectTransform.offsetMax.y) / Mathf.Abs(TableRectTransform.rect.height), 0, 1);
        var normalizedOffsetLower = Mathf.Clamp((TableRectTransform.rect.height - Mathf.Abs(TableRectTransform.offsetMin.y)) / Mathf.Abs(TableRectTransform.rect.height ), 0, 1);

        // Scrolls up when the row's top is above the band and down when its bottom is below it.
        // Each frame moves one small step, AutoScrollSpeed times the UI elapsed time, until the
        // row is inside the band.
        if (cellTopClamped < normalizedOffsetUpper)
        {
            TableScrollRect.verticalNormalizedPosition += AutoScrollSpeed * DorvinoTime.GetElapsedUITime();
        }
        else if (cellBottomClamped > normalizedOffsetLower)
        {
            TableScrollRect.verticalNormalizedPosition -= AutoScrollSpeed * DorvinoTime.GetElapsedUITime();
        }
    }

    #region Events

    private void CellSelected(UINavigationElement element)
    {
        currentSelectedCell = element.transform;
        SliderIsMoved = false;

        // A row with no description leaves the hint as it was. The hint is hidden only on
        // deselect.
        if (element.DescriptionLocalizationID != null)
        {
            DisplayHintLocalize.gameObject.SetActive(true);
            DisplayHintLocalize.SetTerm(element.DescriptionLocalizationID);
        }
        
        // Gives the table focus so ScrollWheelUpdate reacts to the mouse wheel.
        MouseEnter();
    }

    private void CellDeselected(UINavigationElement element)
    {
        currentSelectedCell = null;
        DisplayHintLocalize.gameObject.SetActive(false);
        MouseExit();
    }

    #endregion
}
