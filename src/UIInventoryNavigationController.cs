/*
 * Tracks a selection through a flat list of UI elements laid out as a grid with
 * NumberOfItemsPerLine columns, and moves it on Rewired button presses each frame. Column and row
 * (xIndex, yIndex) are kept alongside the flat currentIndex, which is always recomputed as row *
 * NumberOfItemsPerLine + column. Each move changes one coordinate, rebuilds the flat index, pulls
 * it back into range with ValidateIndex, and repeats until it lands on an interactable element or
 * has tried once per element. Update deselects highlighted buttons before a move and selects the
 * new element after it. UpdateNavigationIndexWithCell resyncs the coordinates when a cell is
 * picked some other way.
 */
using Rewired;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game;

public class UIInventoryNavigationController : UINavigationController
{
    protected int xIndex;
    protected int yIndex;
    /// <summary>
    /// Divisor for every row and column calculation below, so it must be above zero.
    /// </summary>
    public int NumberOfItemsPerLine = 5;
    public int NumberOfLinesPerScreen = 5;
    public void ResetCurrentIndex()
    {
        xIndex = 0;
        yIndex = 0;
        currentIndex = 0;
    }

    /// <summary>
    /// After this the element list is empty, so Update skips directional input until elements are
    /// added again.
    /// </summary>
    public void ResetNavigationController()
    {
        UIElements.Clear();
        ResetCurrentIndex();
    }

    void Update()
    {
        Player player = TryGetPlayerInput();
        // The confirm press is handled before the skipFrames and empty-list checks, so it still
        // fires on skipped frames; the range test guards it when the list is empty.
        if (player.GetButtonDown("AButton") && currentIndex >= 0 && currentIndex < UIElements.Count)
        {
            UIElements[currentIndex].Trigger();
        }
        // While skipFrames is positive, it drops by one each frame and directional input is
        // ignored.
        if (skipFrames > 0)
        {
            skipFrames--;
            return;
        }
        if (UIElements.Count == 0)
        {
            return;
        }
        // The else chain handles at most one direction per frame, in the order left, right, up,
        // down; UseLeftStick picks the left-stick or right-stick action names.
        if (player.GetButtonDown(UseLeftStick ? "MenuLeft" : "RightMenuLeft"))
        {
            DeselectAllHighlightedButtons();
            UpdateLeftRightIndex(UseLeftStick ? "MenuLeft" : "RightMenuLeft");
            UIElements[currentIndex].Selected();
        }
        else
        {
            if (player.GetButtonDown(UseLeftStick ? "MenuRight" : "RightMenuRight"))
            {
                DeselectAllHighlightedButtons();
                UpdateLeftRightIndex(UseLeftStick ? "MenuRight" : "RightMenuRight");
                UIElements[currentIndex].Selected();
            }
            else
            {
                if (player.GetButtonDown(UseLeftStick ? "MenuUp" : "RightMenuUp"))
                {
                    DeselectAllHighlightedButtons();
                    UpdateUpDownIndex(UseLeftStick ? "MenuUp" : "RightMenuUp");
                    UIElements[currentIndex].Selected();
                }
                else
                {
                    if (player.GetButtonDown(UseLeftStick ? "MenuDown" : "RightMenuDown"))
                    {
                        DeselectAllHighlightedButtons();
                        UpdateUpDownIndex(UseLeftStick ? "MenuDown" : "RightMenuDown");
                        UIElements[currentIndex].Selected();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Rows clamp rather than wrap, so pressing up on row 0 keeps trying row 0. The loop is bounded
    /// by the element count, so a grid with no interactable element stops on the last index it
    /// tried.
    /// </summary>
    protected virtual void UpdateUpDownIndex(string input)
    {
        bool isFound = false;
        for (int i = 0; !isFound && i < UIElements.Count; i++)
        {
            if (input == "MenuDown" || input == "RightMenuDown")
            {
                yIndex++;
            }
            else
            {
                if (input == "MenuUp" || input == "RightMenuUp")
                {
                    yIndex--;
                }
            }
            // The last row is ceil(Count / NumberOfItemsPerLine) - 1, so a partly filled final
            // row is reachable by moving down. With 12 elements and 5 per line, rows 0, 1 and 2
            // (elements 10 and 11) are reachable.
            float rowCount = UIElements.Count / (float) NumberOfItemsPerLine;
            yIndex = Mathf.Clamp(yIndex, 0, Mathf.CeilToInt(rowCount) - 1);
            currentIndex = (yIndex*NumberOfItemsPerLine) + xIndex;
            ValidateIndex();
            isFound = UIElements[currentIndex].isInteractable;
        }
    }
    
    /// <summary>
    /// Columns wrap within the current row: left from 0 goes to NumberOfItemsPerLine - 1 and right
    /// from the last column goes to 0. With 12 elements and 5 per line, moving right on row 2 from
    /// column 1 gives index 12, which ValidateIndex pulls back into range.
    /// </summary>
    protected virtual void UpdateLeftRightIndex(string input)
    {
        bool isFound = false;
        for (int i = 0; !isFound && i < UIElements.Count; i++)
        {
            if (input == "MenuLeft" || input == "RightMenuLeft")
            {
                xIndex--;
            }
            else
            {
                if (input == "MenuRight" || input == "RightMenuRight")
                {
                    xIndex++;
                }
            }
            if (xIndex < 0)
            {
                xIndex = (NumberOfItemsPerLine - 1);
            }
            else
            {
                if (xIndex > (NumberOfItemsPerLine - 1))
                {
                    xIndex = 0;
                }
            }
            currentIndex = (yIndex*NumberOfItemsPerLine) + xIndex;
            ValidateIndex();
            isFound = UIElements[currentIndex].isInteractable;
        }
    }

    /// <summary>
    /// With 12 elements and 5 per line, an index of 13 becomes 0 when loopable or 11 otherwise,
    /// with xIndex 12 % 5 = 2 and yIndex 12 / 5 = 2. A negative index resets both coordinates to 0.
    /// </summary>
    protected override void ValidateIndex()
    {
        if (currentIndex < 0)
        {
            currentIndex = ElementsAreLoopable ? UIElements.Count - 1 : 0;
            xIndex = 0;
            yIndex = 0;
        }
        else
        {
            if (currentIndex >= UIElements.Count)
            {
                currentIndex = ElementsAreLoopable ? 0 : UIElements.Count - 1;
                xIndex = UIElements.Count % NumberOfItemsPerLine;
                yIndex = (int)Mathf.Floor(UIElements.Count / NumberOfItemsPerLine);
            }
        }
    }

    /// <summary>
    /// Index 7 with 5 per line gives yIndex 1 and xIndex 2. A cell not in the list gives IndexOf
    /// -1, so yIndex is 0 and xIndex is -1.
    /// </summary>
    public void UpdateNavigationIndexWithCell(UINavigationElement cell)
    {
        currentIndex = UIElements.IndexOf(cell);
        yIndex = currentIndex / NumberOfItemsPerLine;
        xIndex = currentIndex - (yIndex * NumberOfItemsPerLine);
    }

    /// <summary>
    /// Validating first keeps an index that is out of range after list changes from indexing past
    /// the end.
    /// </summary>
    public UINavigationElement GetCurrentElement()
    {
        ValidateIndex();
        return UIElements[currentIndex];
    }

    public int CurrentSelectedItemIndex()
    {
        return currentIndex;
    }
}
