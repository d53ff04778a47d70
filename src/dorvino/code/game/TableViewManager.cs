/*
 * Base class for the scrolling table screens. It ties together a content RectTransform, a
 * ScrollRect and an optional Slider and keeps them in step. Derived menus call InitializeTable
 * before using cellList, run an UpdateTableView step each frame, and call ScrollWheelUpdate, which
 * scrolls only while MouseEnter has set focus. SliderIsMoved records that the user moved the view
 * by wheel or slider; subclasses' bring-into-view steps check it, and their selection handlers
 * clear it. SliderValueChanged writes the slider into the scroll position, and
 * UpdateSliderPositionDependingOnContentSize writes the position back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

namespace dorvino.code.game
{
    public class TableViewManager : MonoBehaviour
    {        
        [Header("Tables")]
        public RectTransform TableRectTransform;
        public ScrollRect TableScrollRect;

        [Header("Table Sliders")]
        public Slider TableSlider;

        /// <summary>
        /// Normalized scroll change per second while the wheel turns, scaled by Time.deltaTime.
        /// </summary>
        public float ScrollWheelSped = 10;

        protected CharacterScreenExpandingCell           currentCell;
        protected RectTransform                          currentCellRectTransform;
        protected List<CharacterScreenTableCell>         cellList;
        protected bool                                   hasSetFirstItem;
        /// <summary>
        /// Starts true, so auto-scroll is off until something clears it.
        /// </summary>
        protected bool SliderIsMoved = true;
        private float travel;
        /// <summary>
        /// Set by MouseEnter and cleared by MouseExit; ScrollWheelUpdate acts only while it is
        /// true.
        /// </summary>
        private bool isInFocus;

        protected void InitializeTable()
        {
            // Must run before CellSelected or a subclass uses cellList, which is null until then.
            cellList = new List<CharacterScreenTableCell>();
        }

        /// <summary>
        /// Default order for expanding-cell tables. Subclasses override it with their own
        /// bring-into-view step.
        /// </summary>
        protected virtual void UpdateTableView()
        {
            HideSliderIfNotEnoughContent();
            ContainScroolViewInTableView();
            BringExpandingCellInView();
            UpdateSliderPositionDependingOnContentSize();       
        }

        /// <summary>
        /// Moves the scroll position at a fixed rate of 1 times the UI elapsed time toward the
        /// stored cell. Does nothing until a cell rect has been stored.
        /// </summary>
        public void BringExpandingCellInView()
        {
            if (currentCellRectTransform)
            {
                var cellTopClamped = Mathf.Clamp(Mathf.Abs(currentCellRectTransform.anchoredPosition.y) / TableRectTransform.rect.height, 0, 1);
                var cellBottomClamped = Mathf.Clamp((Mathf.Abs(currentCellRectTransform.anchoredPosition.y) + currentCellRectTransform.rect.height) / TableRectTransform.rect.height, 0, 1);
                var normalizedOffsetUpper = Mathf.Clamp(Mathf.Abs(TableRectTransform.offsetMax.y) / Mathf.Abs(TableRectTransform.rect.y), 0, 1);
                var normalizedOffsetLower = Mathf.Clamp(Mathf.Abs(TableRectTransform.offsetMin.y) / Mathf.Abs(TableRectTransform.rect.y), 0, 1);

                if (normalizedOffsetUpper > cellTopClamped)
                {
                    TableScrollRect.verticalNormalizedPosition += 1.0f * DorvinoTime.GetElapsedUITime();
                }
                else if (1 - normalizedOffsetLower < cellBottomClamped)
                {
                    TableScrollRect.verticalNormalizedPosition -= 1.0f * DorvinoTime.GetElapsedUITime();
                }
            }
        }

        public void ContainScroolViewInTableView()
        {
            // Clamps only when the content is taller than the viewport by sizeDelta. Values pushed
            // outside 0..1 by the wheel or auto-scroll steps are pulled back.
            if (TableRectTransform.sizeDelta.y > (TableScrollRect.GetComponent<RectTransform>().sizeDelta.y))
            {
                TableScrollRect.verticalNormalizedPosition = Mathf.Clamp(TableScrollRect.verticalNormalizedPosition, 0.0f, 1.0f);
            }
        }

        public void HideSliderIfNotEnoughContent()
        {
            if (TableSlider)
            {
                // The slider is shown only when the content's sizeDelta height is greater than the
                // scroll view's.
                TableSlider.gameObject.SetActive(TableRectTransform.sizeDelta.y > TableScrollRect.GetComponent<RectTransform>().sizeDelta.y);    
            }
        }

        public void UpdateSliderPositionDependingOnContentSize()
        {
            if (TableSlider && TableScrollRect.verticalNormalizedPosition != TableSlider.value)
            {
                TableSlider.value = TableScrollRect.verticalNormalizedPosition;
            }
        }

        public void CellSelected(CharacterScreenExpandingCell selectedCell)
        {
            // Minimizes every other cell with 0.5 so only the selected cell stays expanded. Each
            // entry is cast to CharacterScreenExpandingCell, so any entry of another type makes
            // the loop throw.
            foreach (CharacterScreenExpandingCell cell in cellList)
            {
                if (cell != selectedCell)
                {
                    cell.Minimize(0.5f);
                }
            }
            currentCell = selectedCell;
            currentCellRectTransform = currentCell.GetComponent<RectTransform>();
        }

        public void MouseEnter()
        {
            isInFocus = true;
        }
    
        public void MouseExit()
        {
            isInFocus = false;
        }

        protected void ScrollWheelUpdate()
        {
            if (!isInFocus)
            {
                return;
            }
            
            // Only the sign of the axis matters, and the step is fixed: 10 × 0.02 s = 0.2 of the
            // range per frame. Scrolling also sets SliderIsMoved, which stops auto-scroll.
            var offset = Input.GetAxis("Mouse ScrollWheel");
            if (offset > 0)
            {
                SliderIsMoved = true;
                TableScrollRect.verticalNormalizedPosition += ScrollWheelSped * Time.deltaTime;
            }
            else if (offset < 0)
            {
                SliderIsMoved = true;
                TableScrollRect.verticalNormalizedPosition -= ScrollWheelSped * Time.deltaTime;
            }
        }

        public void SliderClicked()
        {
            SliderIsMoved =true;
        }

        public void SliderIsDragged()
        {
            SliderIsMoved =true;
        }

        /// <summary>
        /// Copies the slider's value into the scroll rect, so dragging the slider scrolls the
        /// table.
        /// </summary>
        public void SliderValueChanged()
        {
            if (TableSlider)
            {
                TableScrollRect.verticalNormalizedPosition = TableSlider.value;
            }
        }
    }
}
