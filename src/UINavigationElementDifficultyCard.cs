/*
 * A difficulty card that raises events on selection, deselection and clicks. With DOTween it grows
 * to 1.05 scale over 0.2 seconds when selected and shrinks back to 1 when deselected. ChoiceMade
 * is set from outside this class. Once it is set, every handler returns early, except that Trigger
 * still runs the base trigger but raises no click event. Entering with the mouse clears
 * highlighted buttons through the nav controller before this card is selected.
 */
using UnityEngine;
using dorvino.code.game;
using DG.Tweening;

public class UINavigationElementDifficultyCard : UINavigationElement
{
    public delegate void CellSelected(UINavigationElementDifficultyCard cell);
    public delegate void CellDeselected(UINavigationElementDifficultyCard cell);
    public delegate void CellClicked(UINavigationElementDifficultyCard cell);

    public event CellSelected OnCellSelected;
    public event CellDeselected OnCellDeselected;
    public event CellClicked OnCellClicked;

    public DifficultyType DifficultyType;
    [HideInInspector]
    public bool ChoiceMade;
    [HideInInspector]
    public DifficultySelectionManager DifficultySelectionManager;
    private Tween scaleTween;

    public override void Trigger()
    {
        base.Trigger();
        // base.Trigger runs before this check, so its effect still happens after a choice is made.
        // Only the click event is suppressed.
        if (ChoiceMade)
            return;

        OnCellClicked?.Invoke(this);
    }

    public override void Selected()
    {
        if (ChoiceMade)
            return;

        base.Selected();
        OnCellSelected?.Invoke(this);
        AnimateToMaxScale();
    }

    public override void Deselected()
    {
        if (ChoiceMade)
            return;

        base.Deselected();
        OnCellDeselected?.Invoke(this);
        AnimateToDefaultScale();
    }

    public void OnMouseEnter()
    {
        if (ChoiceMade)
            return;

        // Other highlighted buttons are cleared before Selected, and the controller's index is
        // moved to this card afterwards.
        if (NavController)
            NavController.DeselectAllHighlightedButtons();

        Selected();

        if (NavController)
        {
            NavController.UpdateCurrentIndexWithElement(this);
        }
    }

    public void OnMouseExit()
    {
        if (ChoiceMade)
            return;

        Deselected();
    }

    public void OnMouseClick()
    {
        if (ChoiceMade)
            return;
        OnCellClicked?.Invoke(this);
    }

    private void AnimateToMaxScale()
    {
        // Killing the running tween stops grow and shrink from competing. For example, deselecting
        // 0.1 s into the grow stops near scale 1.025 and starts a new 0.2 s tween back to 1.
        if (scaleTween != null)
            scaleTween.Kill();

        // The card is assumed to sit on a RectTransform. A plain Transform would give null here.
        RectTransform rectTransform = transform as RectTransform;
        scaleTween = rectTransform.DOScale(1.05f, 0.2f);
        scaleTween.SetEase(Ease.InOutSine);
    }

    private void AnimateToDefaultScale()
    {
        if (scaleTween != null)
            scaleTween.Kill();

        RectTransform rectTransform = transform as RectTransform;
        scaleTween = rectTransform.DOScale(1f, 0.2f);
        scaleTween.SetEase(Ease.InOutSine);
    }
}
