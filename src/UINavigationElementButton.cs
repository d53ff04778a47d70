/*
 * Navigation element for a Unity Button. Selecting scales a selection indicator up with an elastic
 * ease and deselecting shrinks it. Trigger sends a submit event to the object, and SetInteractable
 * passes the flag to the Button.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UINavigationElementButton : UINavigationElement
{
    public GameObject selection_indicator;

    private Tween siTween;
    private Button button;

    private void Start()
    {
        button = GetComponent<Button>();

        if ( selection_indicator )
        {
            // The indicator starts hidden until the first Selected.
            selection_indicator.transform.localScale = Vector3.zero;
        }
    }

    public override void Selected()
    {
        base.Selected();

        if ( selection_indicator )
        {
            // Any running scale tween is stopped so a quick select and deselect do not animate
            // against each other.
            if ( siTween != null )
            {
                siTween.Kill();
            }

            siTween = DG.Tweening.ShortcutExtensions.DOScale(selection_indicator.transform, 1f, 0.5f).SetEase(DG.Tweening.Ease.OutElastic);

            // Set after creation to soften the elastic overshoot.
            siTween.easeOvershootOrAmplitude = 0.2f;
        }
    }

    public override void Deselected()
    {
        base.Deselected();
        if ( selection_indicator )
        {
            if ( siTween != null )
            {
                siTween.Kill();
            }

            siTween = selection_indicator.transform.DOScale(0f, 0.2f);
        }
    }

    public override void Trigger()
    {
        PointerEventData data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(gameObject, data, ExecuteEvents.submitHandler);
    }

    public override void SetInteractable(bool value)
    {
        base.SetInteractable(value);
        // button is found in Start, so this needs Start to have run first.
        button.interactable = value;
    }
}
