/*
 * A navigation card for a Button: when selected, it does nothing unless the Button is
 * interactable; otherwise it runs the base selection and then fires the Button's onClick.
 */
using TMPro;
using UnityEngine;
using dorvino.code.game.utils;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine.UI;

public class DorvinoTitleSelectionCard : UINavigationElement
{
    private Button button;

    private void Start()
    {
        button = base.gameObject.GetComponent<Button>();
    }

    public override void Selected()
    {
        if (!button.IsInteractable())
        {
            return;
        }
        
        base.Selected();

        //Execute Button OnClick?
        gameObject.GetComponent<Button>().onClick.Invoke();
    }
}
