/*
 * Pops a button prompt in and out by scaling a child canvas, and hands the player controller to
 * the ControllerAwarePrompt that drives its content. Update sets the canvas alpha to zero while
 * the UI-hidden setting is on, apart from the scale.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using I2.Loc;

using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

// shows a L_SYM_ button as a nice prompt.
// all the buttons need to have the same size, because this script sets scale to (1,1) to show the prompt.

namespace dorvino.code.game.ui
{
    public class ButtonPrompt : MonoBehaviour
    {

        [HideInInspector]
        public ControllerAwarePrompt ControllerAwarePrompt;

        Localize localizeElement;
        Text textElement;
        RectTransform canvasTransform;
        CanvasGroup canvasGroup;

        public void Awake()
        {
            // Requires a direct child named "canvas" with a RectTransform, and a
            // ControllerAwarePrompt somewhere below, since Show and Hide use both.
            canvasTransform = transform.Find("canvas").GetComponent<RectTransform>();
            canvasGroup = canvasTransform.GetComponent<CanvasGroup>();
            textElement = GetComponentInChildren<Text>();
            localizeElement = GetComponentInChildren<Localize>();
            ControllerAwarePrompt = GetComponentInChildren<ControllerAwarePrompt>();
        }

        [HideInInspector]
        public string TextKey{
            set
            {
                // A Localize component takes the value as a term key; only without one is the
                // value written as plain text.
                if(localizeElement != null)
                    localizeElement.Term = value;
                else if (textElement != null)
                    textElement.text = value;
            }
        }

        void Update()
        {
            if (canvasGroup != null)
            {
                canvasGroup.alpha = DorvinoGame.MetaData.Settings.IsUIHidden ? 0 : 1;
            }
        }

        public void Show(PlayerController playerController)
        {

            ControllerAwarePrompt.SetPlayerController(playerController);
            ControllerAwarePrompt.enabled = true;

            // Killing running tweens first lets a new show or hide start from the current scale
            // instead of competing with an unfinished one.
            canvasTransform.DOKill();
            canvasTransform.DOScale(1, 0.5f).SetEase(Ease.OutElastic).easeOvershootOrAmplitude = 0.1f;
        }

        public void Hide(bool fast = false)
        {
            if (fast)
            {
                canvasTransform.DOKill();
                // The fast path snaps to zero in the same frame with no tween.
                canvasTransform.localScale = Vector2.zero;
                ControllerAwarePrompt.enabled = false;
            }
            else
            {
                canvasTransform.DOKill();
                canvasTransform.DOScale(0, 0.3f).SetEase(Ease.InExpo);
                ControllerAwarePrompt.enabled = false;
            }
        }
    }
}
