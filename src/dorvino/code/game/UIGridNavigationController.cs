/*
 * Extends menu navigation so that moving between grid elements carries the subcategory index from
 * the element being left over to the element being entered.
 */
using System.Linq;
using dorvino.code.game;
using dorvino.code.game.enums;
using dorvino.code.game.ui;
using dorvino.code.game.utils;


namespace dorvino.code.game
{
    public class UIGridNavigationController: UINavigationController
    {
        int currentSubcategoryIndex = -1;

        /// <summary>
        /// The index is read before moving: leaving element 2 at subcategory 1 with direction +1
        /// sets element 3 to subcategory 1 and then selects it. Nothing is selected when
        /// ValidateIndex leaves the index unchanged or out of range.
        /// </summary>
        protected override void HandleMenuMovement(int direction)
        {
             UpdateSubcategoryIndex();
       
            DorvinoEventsHelper.PostUISoundEvent(UISfx.MenuMove);
            int oldIndex = currentIndex;
            currentIndex += direction;
            ValidateIndex();
            if (currentIndex != oldIndex && IsValidIndex(currentIndex))
            {
                DeselectAllHighlightedButtons();
                UIElements[currentIndex].CurrentSubcategoryIndex = currentSubcategoryIndex;
                UIElements[currentIndex].Selected();
            }
        }

        void UpdateSubcategoryIndex()
        {
            if (!IsValidIndex(currentIndex))
                return;
            currentSubcategoryIndex = UIElements[currentIndex].CurrentSubcategoryIndex;
        }

        bool IsValidIndex(int index)
        {
            return UIElements != null && index >= 0 && index < UIElements.Count();
        }
    
        /// <summary>
        /// Returns -1 until a move has started from a valid element.
        /// </summary>
        public int GetSubcategoryIndex()
        {
            return currentSubcategoryIndex;
        }
    }
}
