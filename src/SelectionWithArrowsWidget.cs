/*
 * Base widget that cycles through option strings with arrow buttons and shows the current one;
 * each press moves and wraps the index, updates the text, then calls HandleSelection for
 * subclasses to apply.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class SelectionWithArrowsWidget : MonoBehaviour
{
    public List<string> OptionsStrings;
    public TextMeshProUGUI CurrentSelectionText;
    protected int CurrentIndex;
    
    private void Start()
    {
        CurrentSelectionText.text = OptionsStrings[0];
        CurrentIndex = 0;
    }

    public void LeftArrowPressed()
    {
        CurrentIndex--;
        UpdateTextBasedOnIndex();
        HandleSelection();
    }
    
    public void RightArrowPressed()
    {
        CurrentIndex++;
        UpdateTextBasedOnIndex();
        HandleSelection();
    }

    /// <summary>
    /// Wraps past either end: with three options, -1 becomes 2 and 3 becomes 0.
    /// </summary>
    private void UpdateTextBasedOnIndex()
    {
        if (CurrentIndex < 0)
        {
            CurrentIndex = OptionsStrings.Count - 1;
        }

        if (CurrentIndex == OptionsStrings.Count)
        {
            CurrentIndex = 0;
        }
        CurrentSelectionText.text = OptionsStrings[CurrentIndex];
    }

    public virtual void HandleSelection()
    {
    }
}
