/*
 * Forwards previous and next navigation to the SelectionWithArrowsWidget on the same object, found
 * in Start. These overrides do not call base, so no menu-move sound plays here.
 */
using UnityEngine;

public class UINavigationElementArrowsSelection : UINavigationElement
{
    SelectionWithArrowsWidget selectionWithArrowsWidget;

    private void Start()
    {
        selectionWithArrowsWidget = GetComponent<SelectionWithArrowsWidget>();
    }

    public override void Selected()
    {
        base.Selected();
    }

    public override void Deselected()
    {
        base.Deselected();
    }

    public override void PreviousOption()
    {
        selectionWithArrowsWidget.LeftArrowPressed();
    }

    public override void NextOption()
    {
        selectionWithArrowsWidget.RightArrowPressed();
    }
}
