/*
 * Forwards previous and next option input to the OptionSelectionWidget on the same GameObject,
 * which Start caches; Selected and Deselected only run the base behaviour.
 */
using UnityEngine;
using dorvino.code.game.ui.utils;

public class UINavigationElementMultipleOptions : UINavigationElement
{
    private OptionSelectionWidget optionSelectionWidget;

    private void Start()
    {
        optionSelectionWidget = GetComponent<OptionSelectionWidget>(); 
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
        optionSelectionWidget.PreviousOption(); 
    }

    public override void NextOption()
    {
        optionSelectionWidget.NextOption(); 
    }
}
