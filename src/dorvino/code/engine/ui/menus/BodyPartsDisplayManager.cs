/*
 * Shows the player's body-part count in a fading counter panel. Update drains the Zaldezo
 * show/hide and coins-and-body-parts bus events, fades the panel in whenever the shown count
 * differs from the player's, ticks the number toward the real value, and, unless the panel was
 * explicitly presented, fades it out after DisplayDuration seconds without a change. Update
 * activates the canvas only while the Zaldezo UI is on screen and the UI-hidden setting is off,
 * and FadeTo coroutines also switch it. All timing uses DorvinoTime elapsed time.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using dorvino.code.engine.systems;
using dorvino.code.game.utils;

namespace dorvino.code.engine.ui.menus {
    public class BodyPartsDisplayManager : MonoBehaviour
    {
        public Canvas Canvas;
        public Text NrBodyPartsText;
        public CanvasGroup BodyPartsDisplayCanvasGroup;

        const string UniqueName = "body_parts_ui_manager";

        /// <summary>
        /// Seconds the panel stays up after the last count change; zero turns auto-hide off.
        /// Restored to its Start value on show, on hide and on each auto-hide.
        /// </summary>
        public float DisplayDuration = 2f;

        /// <summary>
        /// Elapsed time gathered toward the next counter step.
        /// </summary>
        float updateCounterTimelapse = 0f;
        int currentBodyParts;
        /// <summary>
        /// Set from an explicit coins-and-body-parts event; while true the panel does not
        /// auto-hide.
        /// </summary>
        bool explicitlyPresented = false;
        private bool ZaldezoUIIsOnScreen;
        private bool isDuringAnimation;
        /// <summary>
        /// Seconds the panel has been up without a count change, compared against DisplayDuration.
        /// </summary>
        private float hideCanvasTimelapse = 0f;

        float initialDisplayDuration;
        
        void Start() {
            // Kept so DisplayDuration can be restored later.
            initialDisplayDuration = DisplayDuration;

            Canvas.renderMode = RenderMode.ScreenSpaceCamera;
            Canvas.worldCamera = Globals.Instance.UICamera;
            Canvas.sortingLayerName = "UI";

            OnHideZaldezoUI_cb = OnHideZaldezoUI;
            OnShowZaldezoUI_cb = OnShowZaldezoUI;

            HandleBodyPartsUIEvent_cb = HandleBodyPartsUIEvent;
        }

        void Update() {
            bool isActive = ZaldezoUIIsOnScreen && !DorvinoGame.MetaData.Settings.IsUIHidden;

            Canvas.gameObject.SetActive(isActive);
            
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HideZaldezoUI, UniqueName, OnHideZaldezoUI_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ShowZaldezoUI, UniqueName, OnShowZaldezoUI_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.CoinsAndBodyPartsUI, UniqueName, HandleBodyPartsUIEvent_cb);

            // While the shown count differs from the player's, a fade-in is started so the ticking
            // number is visible.
            if (ZaldezoUIIsOnScreen && currentBodyParts != DorvinoGame.CurrentGame.Player.NrOfBodyParts) {
                StartCoroutine(FadeTo(1f, 0.2f));
            }

            UpdateBodyPartsUI();
            HideAfterDelayIfNeeded();
        }
//----------------------------------------------------------------------------------------------

        private DorvinoBusSystem.FrameEventCallback
            OnHideZaldezoUI_cb, OnShowZaldezoUI_cb;

        void OnShowZaldezoUI(DorvinoEventArgs eventArgs) {
            ZaldezoUIIsOnScreen = true;

            explicitlyPresented = false;

            DisplayDuration = initialDisplayDuration;
            hideCanvasTimelapse = 0f;
            StartCoroutine(FadeTo(1f, 0.2f));
        }

        void OnHideZaldezoUI(DorvinoEventArgs eventArgs) {
            explicitlyPresented = false;

            ZaldezoUIIsOnScreen = false;

            DisplayDuration = initialDisplayDuration;
            hideCanvasTimelapse = 0f;
            StartCoroutine(FadeTo(0f, 0.2f));
        }

        /// <summary>
        /// True while the displayed number has not yet caught up with the player's real count.
        /// </summary>
        bool IsUpdatingBodyParts() {
            return currentBodyParts != DorvinoGame.CurrentGame.Player.NrOfBodyParts;
        }

        private DorvinoBusSystem.FrameEventCallback
            HandleBodyPartsUIEvent_cb;

        void HandleBodyPartsUIEvent(DorvinoEventArgs eventArgs) {
            CoinsAndBodyPartsUIEventArgs args = eventArgs as CoinsAndBodyPartsUIEventArgs;
            // Args that are null or of another type default to visible and not explicit.
            bool visible = true;
            explicitlyPresented = false;

            if (args != null) {
                visible = args.Visible;
                explicitlyPresented = args.Explicit;
            }

            // A hide request is ignored while the counter is still ticking, so the change stays
            // visible and the panel auto-hides later.
            if(!visible && IsUpdatingBodyParts())
            {
                explicitlyPresented = false;
                return;
            }

            // Otherwise the counter jumps straight to the real value, with no ticking.
            currentBodyParts = DorvinoGame.CurrentGame.Player.NrOfBodyParts;
            NrBodyPartsText.text = Convert.ToString(currentBodyParts);

            float alpha = (visible? 1f : 0f);
            StartCoroutine(FadeTo(alpha, 0.2f));
        }

        void UpdateBodyPartsUI() {
            if (Canvas.isActiveAndEnabled && !isDuringAnimation) {
                // The counter steps at most once per 0.03 s of elapsed time, and only while the
                // canvas is active.
                if (updateCounterTimelapse > 0.03) {
                    if (currentBodyParts < DorvinoGame.CurrentGame.Player.NrOfBodyParts) {
                        // Any change resets the auto-hide timer.
                        hideCanvasTimelapse = 0;
                        // A rising count closes half the gap per step, at least 1: from 3 toward
                        // 10 the steps give 6, 8, 9, 10. A falling count drops by 1 per step.
                        int bpToAdd = (DorvinoGame.CurrentGame.Player.NrOfBodyParts - currentBodyParts) / 2;
                        currentBodyParts += Math.Max(bpToAdd, 1);
                    } else if (currentBodyParts > DorvinoGame.CurrentGame.Player.NrOfBodyParts) {
                        hideCanvasTimelapse = 0;
                        currentBodyParts--;
                    }

                    NrBodyPartsText.text = Convert.ToString(currentBodyParts);
                    updateCounterTimelapse = 0f;
                }
                else {
                    updateCounterTimelapse += DorvinoTime.GetElapsedTime();
                }
            }
        }
        
        void HideAfterDelayIfNeeded() {
            // Auto-hide waits while the panel is explicitly presented or its canvas is inactive,
            // and never runs when DisplayDuration is zero.
            if ( explicitlyPresented
                || !Canvas.gameObject.activeInHierarchy
                || isDuringAnimation
                || this.DisplayDuration == 0f) {

                return;
            }

            if (hideCanvasTimelapse < DisplayDuration) {
                hideCanvasTimelapse += DorvinoTime.GetElapsedTime();
            }
            else {
                DisplayDuration = initialDisplayDuration;
                hideCanvasTimelapse = 0;
                StartCoroutine(FadeTo(0f, 0.2f));
            }
        }

        /// <summary>
        /// Moves the group's alpha from its current value toward aValue, with t advancing by
        /// elapsed time divided by aTime each frame. Several runs can overlap and each writes the
        /// alpha.
        /// </summary>
        private IEnumerator FadeTo(float aValue, float aTime) {
            Canvas.gameObject.SetActive(true);

            float alpha = BodyPartsDisplayCanvasGroup.alpha;

            for (float t = 0.0f; t < 1f; t += DorvinoTime.GetElapsedTime() / aTime) {
                float newAlpha = Mathf.Lerp(alpha, aValue, t);
                BodyPartsDisplayCanvasGroup.alpha = newAlpha;
                yield return null;        
            }

            isDuringAnimation = false;

            // A fade to zero ends by deactivating the canvas; any other target leaves it active.
            Canvas.gameObject.SetActive(aValue != 0);
        }
    }
}
