/*
 * Shows the player's coin count on a screen-space canvas that fades in when the count changes or
 * the Zaldezo UI is shown, and fades out after a delay. Each Update first polls three bus events,
 * then steps the displayed count toward the player's NrOfCoins, then runs the auto-hide timer. The
 * handlers and these steps share currentCoins, hideCanvasTimelapse, DisplayDuration and
 * explicitlyPresented. Every fade goes through the FadeTo coroutine, which lerps the CanvasGroup
 * alpha and leaves the canvas active only when the target is non-zero.
 */
using System;
using System.Collections;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.engine.ui.menus
{
    public class CoinCountDisplayManager : MonoBehaviour
    {
        public Canvas Canvas;
        public Text NrCoinsText;
        public CanvasGroup CoinDisplayCanvasGroup;

        public float DisplayDuration = 2.0f;

        private const string UniqueName = "coin_ui_manager";

        private float updateCounterTimelapse;
        private int currentCoins = 0;
        /// <summary>
        /// When true, HideAfterDelayIfNeeded never starts the auto-hide, so the display stays until
        /// a later event clears this flag.
        /// </summary>
        private bool explicitlyPresented = false;

        private bool ZaldezoUIIsOnScreen = false;
        private bool isDuringAnimation = false;
        private float hideCanvasTimelapse = 0.0f;

        /// <summary>
        /// Holds the inspector value of DisplayDuration, captured in Start; show, hide and
        /// auto-hide all restore DisplayDuration from it.
        /// </summary>
        private float initialDisplayDuration;

        private DorvinoBusSystem.FrameEventCallback OnHideZaldezoUI_cb;
        private DorvinoBusSystem.FrameEventCallback OnShowZaldezoUI_cb;
        private DorvinoBusSystem.FrameEventCallback HandleCoinsUiEvent_cb;

        void Start()
        {
            OnHideZaldezoUI_cb = OnHideZaldezoUI;
            OnShowZaldezoUI_cb = OnShowZaldezoUI;
            HandleCoinsUiEvent_cb = new DorvinoBusSystem.FrameEventCallback(HandleCoinsUiEvent);

            initialDisplayDuration = DisplayDuration;

            Canvas.renderMode = RenderMode.ScreenSpaceCamera;
            Canvas.worldCamera = Globals.Instance.UICamera;
            Canvas.sortingLayerName = "UI";
        }

        void Update()
        {
            // This is recomputed every frame, so a canvas activated by FadeTo is deactivated again
            // on the next frame unless the Zaldezo UI is up and the UI-hidden setting is off.
            bool displayCanvas = this.ZaldezoUIIsOnScreen && !DorvinoGame.MetaData.Settings.IsUIHidden;
            Canvas.gameObject.SetActive(displayCanvas);

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HideZaldezoUI, UniqueName, OnHideZaldezoUI_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ShowZaldezoUI, UniqueName, OnShowZaldezoUI_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.CoinsAndBodyPartsUI, UniqueName, HandleCoinsUiEvent_cb);

            // Starts a fade-in on every frame in which the displayed count differs from the
            // player's total while the Zaldezo UI is on screen.
            if (ZaldezoUIIsOnScreen && currentCoins != DorvinoGame.CurrentGame.Player.NrOfCoins)
            {
                StartCoroutine(FadeTo(1.0f, 0.2f));
            }

            UpdateCoinsUI();

            HideAfterDelayIfNeeded();
        }

        private void OnShowZaldezoUI(DorvinoEventArgs eventArgs)
        {
            this.ZaldezoUIIsOnScreen = true;
            this.explicitlyPresented = false;
            this.DisplayDuration = initialDisplayDuration;
            this.hideCanvasTimelapse = 0.0f;

            StartCoroutine(FadeTo(1.0f, 0.2f));
        }


        private void OnHideZaldezoUI(DorvinoEventArgs eventArgs)
        {
            this.explicitlyPresented = false;
            this.ZaldezoUIIsOnScreen = false;
            this.DisplayDuration = initialDisplayDuration;
            this.hideCanvasTimelapse = 0.0f;

            StartCoroutine(FadeTo(0.0f, 0.2f));
        }

        private bool IsUpdatingCoins()
        {
            return this.currentCoins != DorvinoGame.CurrentGame.Player.NrOfCoins;
        }

        /// <summary>
        /// Arguments of any other type, or null, fall back to visible with explicitlyPresented
        /// false. Otherwise the display jumps straight to the player's total and fades to alpha 1
        /// or 0.
        /// </summary>
        private void HandleCoinsUiEvent(DorvinoEventArgs eventArgs)
        {
            CoinsAndBodyPartsUIEventArgs bodyPartsArgs = eventArgs as CoinsAndBodyPartsUIEventArgs;
            bool visible = true;
            this.explicitlyPresented = false;

            if (bodyPartsArgs != null)
            {
                visible = bodyPartsArgs.Visible;
                this.explicitlyPresented = bodyPartsArgs.Explicit;
            }

            // If we are updating (a coin picked up, for example) and we get asked to hide the UI, ignore it
            if (!visible && this.IsUpdatingCoins())
            {
                // Clearing the flag lets the auto-hide timer run once the count has caught up.
                this.explicitlyPresented = false;
                return;
            }

            this.currentCoins = DorvinoGame.CurrentGame.Player.NrOfCoins;

            NrCoinsText.text = System.Convert.ToString(currentCoins);

            float alpha = (visible ? 1.0f : 0.0f);
            StartCoroutine(FadeTo(alpha, 0.2f));
        }

        private void UpdateCoinsUI()
        {
            if (this.Canvas.isActiveAndEnabled && !isDuringAnimation)
            {
                // The count steps at most once per 0.03 of accumulated time. An upward gap closes
                // by half, and by at least 1, so from 0 toward 10 the shown value goes 5, 7, 8, 9,
                // 10. A downward gap closes by one per step. Any step restarts the hide timer.
                if (this.updateCounterTimelapse > 0.03)
                {
                    if (currentCoins < DorvinoGame.CurrentGame.Player.NrOfCoins)
                    {
                        this.hideCanvasTimelapse = 0.0f;
                        int halfGap = (DorvinoGame.CurrentGame.Player.NrOfCoins - currentCoins) / 2;
                        currentCoins += Math.Max(halfGap, 1);
                    }
                    else if (currentCoins > DorvinoGame.CurrentGame.Player.NrOfCoins)
                    {
                        this.hideCanvasTimelapse = 0.0f;
                        currentCoins--;
                    }

                    NrCoinsText.text = System.Convert.ToString(currentCoins);

                    this.updateCounterTimelapse = 0f;
                }
                else
                {
                    this.updateCounterTimelapse += DorvinoTime.GetElapsedTime();
                }
            }
        }

        private void HideAfterDelayIfNeeded()
        {
            // No auto-hide runs while the display is explicitly presented, while the canvas is
            // inactive, while isDuringAnimation is set, or when DisplayDuration is zero.
            if (explicitlyPresented || !this.Canvas.gameObject.activeInHierarchy || isDuringAnimation || DisplayDuration == 0.0f)
            {
                return;
            }

            // The display fades out DisplayDuration (2 by default) after the last counter step,
            // because each step resets this timer.
            if (hideCanvasTimelapse < DisplayDuration)
            {
                hideCanvasTimelapse += DorvinoTime.GetElapsedTime();
            }
            else
            {
                this.hideCanvasTimelapse = 0.0f;
                DisplayDuration = initialDisplayDuration;
                StartCoroutine(FadeTo(0.0f, 0.2f));
            }
        }

        IEnumerator FadeTo(float aValue, float aTime)
        {
            this.Canvas.gameObject.SetActive(true);
            float alpha = this.CoinDisplayCanvasGroup.alpha;
            // t grows by elapsed time divided by aTime, so a 0.2 fade at frames of about 1/60
            // second takes about 12 frames. The start alpha is read only once, when the fade
            // begins.
            for (float t = 0.0f; t < 1.0f; t += (DorvinoTime.GetElapsedTime() / aTime))
            {
                float newAlpha = Mathf.Lerp(alpha, aValue, t);
                this.CoinDisplayCanvasGroup.alpha = newAlpha;

                yield return null;
            }

            this.isDuringAnimation = false;
            // The canvas is deactivated only when the target alpha is zero.
            this.Canvas.gameObject.SetActive(aValue != 0.0f);
        }

    }
}
