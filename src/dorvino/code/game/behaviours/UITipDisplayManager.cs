/*
 * Shows a single on-screen tip, either a button-prompt hint or a gameplay hint with an icon, in
 * response to persistent bus events. Show events fill in localisation terms and icons, pop the tip
 * in by tweening its scale to 1, and restart a countdown. Update polls the show, hide and
 * dialogue-start events each frame and hides the tip when the countdown runs out. Hide events and
 * dialogue start shrink the tip back to scale 0. Only one scale tween is kept at a time, so a new
 * show or hide always replaces the running one.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using DG.Tweening;
using dorvino.code.game.enums;
using dorvino.code.game.utils;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.ui;

namespace dorvino.code.game.behaviours
{
    public class UITipDisplayManager : MonoBehaviour
    {
        // identifiers
        private const string UniqueName = "ui_tip_display_manager";

        public GameObject GameTipGameobject;

        // State
        private Tween tipDisplayTween;
        /// <summary>
        /// True from a show event until the countdown expires or a hide event arrives; it decides
        /// whether a new show event needs the pop-in animation.
        /// </summary>
        private bool isOnScreen;


        // Timing.
        [Header("Timing")]
        public float OnScreenDuration = 3.0F;
        public float AnimationDuration = 0.4F;
        /// <summary>
        /// Seconds left before the tip hides itself; it is reset to OnScreenDuration on every show
        /// event.
        /// </summary>
        private float timelapse;

        [Header("Prompt Hint")]
        public Transform promptHintRoot;
        public ControllerAwarePrompt promptObject;
        public Localize promptTextLocalize;
        public Localize promptPrefixLocalize;

        [Header("Gameplay Hint")]
        public Transform gameplayHintRoot;
        public Image genericIcon;
        public Image badLuckIcon;
        public Image craftingIcon;
        public Localize gameplayHintLocalize;


        // Cache
        private RectTransform rectTransform;

        // Events
        private DorvinoBusSystem.FrameEventCallback ShowTipEvent_cb;
        private DorvinoBusSystem.FrameEventCallback HideTipEvent_cb;
        private DorvinoBusSystem.FrameEventCallback OnShowDialogueUI_cb;

        /// <summary>
        /// ButtonPromptHint uses the prompt root; the other three values share the gameplay root
        /// and differ only in which icon is enabled.
        /// </summary>
        public enum HintType
        {
            ButtonPromptHint,
            BadLuckHint,
            DurabilityHint,
            GenericHint
        }

        void Start()
        {
            ShowTipEvent_cb = ShowTipEvent;
            HideTipEvent_cb = HideTipEvent;
            OnShowDialogueUI_cb = OnShowDialogueUI;

            rectTransform = GameTipGameobject.transform as RectTransform;
            // Collapses the tip to scale 0 with zero duration, so it starts hidden without a
            // visible shrink.
            HideTip(fast: true);
        }

        void Update()
        {
            // Each frame first handles queued show, hide and dialogue events, then runs the
            // countdown, so a show event received this frame resets the timer before it is
            // decremented.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ShowGameTip, UniqueName, ShowTipEvent_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HideGameTip, UniqueName, HideTipEvent_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.StartDialogueConversation, UniqueName, OnShowDialogueUI_cb);

            if (isOnScreen)
            {
                // Counts down using UI time rather than game time.
                timelapse -= DorvinoTime.GetElapsedUITime();

                if (timelapse <= 0)
                {
                    isOnScreen = false;
                    HideTip();
                }
            }
        }

        void OnBadLuckChanged(DorvinoEventArgs eventArgs)
        {

        }

        private void ShowTipEvent(DorvinoEventArgs eventArgs)
        {
            // The handler reads args fields directly, so the event is expected to carry
            // TipIndicatorEventArgs.
            TipIndicatorEventArgs args = eventArgs as TipIndicatorEventArgs;

            #region Prompt Button Hints

            if (args.hintType == HintType.ButtonPromptHint)
            {
                // Prompt Hints.
                if (promptPrefixLocalize)
                {
                    promptPrefixLocalize.SetTerm(args.hintPrefixKey);
                }
                if (promptTextLocalize)
                {
                    promptTextLocalize.SetTerm(args.hintTextKey);
                }

                // For right-to-left languages, the two keys are assigned again in swapped slots
                // after the normal assignment, so the prefix component shows the text key and the
                // text component shows the prefix key.
                if (LocalizedStrings.IsRTL())
                {
                    if (promptPrefixLocalize)
                    {
                        promptPrefixLocalize.SetTerm(args.hintTextKey);
                    }
                    if (promptTextLocalize)
                    {
                        promptTextLocalize.SetTerm(args.hintPrefixKey);
                    }
                }

                if (promptObject)
                {
                    // The prompt component is given the button, action, axis direction, usage and
                    // player, so it can display the matching controller glyph.
                    promptObject.UIAction = args.buttonId;
                    promptObject.ActionName = args.ActionID;
                    promptObject.AxisContribution = args.ActionDirection;
                    promptObject.Usage = args.Usage;
                    promptObject.SetPlayerController(args.playerController);
                }

                promptHintRoot.gameObject.SetActive(true);
                gameplayHintRoot.gameObject.SetActive(false);
            }

            #endregion

            #region Generic Hints

            // All three gameplay hint types enable only the icon matching their type;
            // DurabilityHint uses the crafting icon.
            if (args.hintType == HintType.BadLuckHint ||
                args.hintType == HintType.DurabilityHint ||
                args.hintType == HintType.GenericHint)
            {
                // Generic Hint.
                if (gameplayHintLocalize)
                {
                    gameplayHintLocalize.SetTerm(args.hintTextKey);
                }

                promptHintRoot.gameObject.SetActive(false);
                gameplayHintRoot.gameObject.SetActive(true);

                if (badLuckIcon)
                {
                    badLuckIcon.enabled = args.hintType == HintType.BadLuckHint;
                }
                if (craftingIcon)
                {
                    craftingIcon.enabled = args.hintType == HintType.DurabilityHint;
                }
                if (genericIcon)
                {
                    genericIcon.enabled = args.hintType == HintType.GenericHint;
                }
            }

            #endregion

            // A tip that is already showing only has its content swapped and its timer restarted,
            // without replaying the scale-in animation.
            if (!isOnScreen)
            {
                ShowTip(args.Fast);
            }
            isOnScreen = true;
            timelapse = OnScreenDuration;
        }

        private void HideTipEvent(DorvinoEventArgs eventArgs)
        {
            var args = eventArgs as TipIndicatorEventArgs;

            isOnScreen = false;
            // A hide event with Fast set removes the tip instantly instead of animating it out.
            HideTip(args.Fast);
        }

        /// <summary>
        /// Fast gives a zero-duration tween that jumps straight to full scale; otherwise the tip
        /// scales up over AnimationDuration with an OutQuart ease.
        /// </summary>
        private void ShowTip(bool fast = false)
        {
            float duration = !fast ? AnimationDuration : 0.0f;
            if (tipDisplayTween != null)
            {
                // Killing the previous tween stops a running hide from shrinking the tip while it
                // scales up, and the reverse.
                tipDisplayTween.Kill();
            }
            tipDisplayTween = rectTransform.DOScale(1f, duration).SetEase(Ease.OutQuart);
            tipDisplayTween.easeOvershootOrAmplitude = 0.1f;
        }

        private void HideTip(bool fast = false)
        {
            float duration = !fast ? AnimationDuration : 0.0f;
            if (tipDisplayTween != null)
            {
                tipDisplayTween.Kill();
            }
            tipDisplayTween = rectTransform.DOScale(0f, duration).SetEase(Ease.InOutQuad);
            tipDisplayTween.easeOvershootOrAmplitude = 0.1f;
        }


        /// <summary>
        /// Starting a dialogue conversation animates the tip away but leaves isOnScreen unchanged,
        /// so the countdown keeps running and later calls HideTip again.
        /// </summary>
        void OnShowDialogueUI(DorvinoEventArgs eventArgs)
        {
            HideTip();
        }
    }
}
