/*
 * Shows the player's coin and body-part counts on a canvas that fades in when they change and
 * fades out after a delay. It only shows on maps whose CurrentMapData does not turn off
 * CoinsAndPartsDisplay. Update first enables or disables the Canvas component, then polls four bus
 * events, then eases both displayed counts toward the player's totals, and finally runs the
 * auto-hide timer. Visibility comes only from Canvas.enabled and the CanvasGroup alpha, because
 * FadeTo never activates the canvas object. The handlers and the per-frame steps share the
 * displayed counts, the hide timer, DisplayDuration and explicitlyPresented.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using TMPro;

namespace dorvino.code.engine.ui.menus
{
    public class CoinsAndPartsDisplayManager : MonoBehaviour
    {
        public Canvas Canvas;
        public TextMeshProUGUI NrBodyPartsText;
        public TextMeshProUGUI NrCoinsText;
        public CanvasGroup DisplayCanvasGroup;

        public float DisplayDuration = 2.0f;

        private const string UniqueName = "CoinsAndPartsDisplayManager";

        private float updateCounterTimelapse;

        private int currentBodyParts = 0;
        private int currentCoins = 0;

        private bool explicitlyPresented = false;

        private bool ZaldezoUIIsOnScreen = false;
        private bool isDuringAnimation = false;
        private float hideCanvasTimelapse = 0.0f;

        private float initialDisplayDuration;

        /// <summary>
        /// These hold the last values written to the text fields. They start at -1, unlike the
        /// counts, which start at zero, so the first UpdateDisplayStrings call writes both strings.
        /// </summary>
        int lastCoins = -1;
        int lastBodyParts = -1;

        private DorvinoBusSystem.FrameEventCallback OnHideZaldezoUI_cb;
        private DorvinoBusSystem.FrameEventCallback OnShowZaldezoUI_cb;
        private DorvinoBusSystem.FrameEventCallback OnResetCoinsDisplay_cb;
        private DorvinoBusSystem.FrameEventCallback HandleCoinsAndBodyPartsUIEvent_cb;

        void Start()
        {
            this.initialDisplayDuration = DisplayDuration;

            OnHideZaldezoUI_cb = OnHideZaldezoUI;
            OnShowZaldezoUI_cb = OnShowZaldezoUI;
            OnResetCoinsDisplay_cb = OnResetCoinsDisplay;
            HandleCoinsAndBodyPartsUIEvent_cb = new DorvinoBusSystem.FrameEventCallback(HandleCoinsAndBodyPartsUIEvent);
        }

        void Update()
        {
            // CurrentMapData is tested as a live Unity object before CoinsAndPartsDisplay is read,
            // so with no map data the canvas stays disabled.
            bool displayCanvas = this.ZaldezoUIIsOnScreen && !DorvinoGame.MetaData.Settings.IsUIHidden && DorvinoGame.CurrentGame.MapTransition.CurrentMapData && 
            DorvinoGame.CurrentGame.MapTransition.CurrentMapData.CoinsAndPartsDisplay;
            if (this.Canvas.enabled != displayCanvas)
            {
                this.Canvas.enabled = displayCanvas;
            }

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HideZaldezoUI, UniqueName, OnHideZaldezoUI_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ShowZaldezoUI, UniqueName, OnShowZaldezoUI_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ResetCoinsDisplay, UniqueName, OnResetCoinsDisplay_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.CoinsAndBodyPartsUI, UniqueName, HandleCoinsAndBodyPartsUIEvent_cb);

            // && binds tighter than ||, so this reads as (on screen and the parts differ) or (on
            // screen and the coins differ).
            if (ZaldezoUIIsOnScreen && currentBodyParts != DorvinoGame.CurrentGame.Player.NrOfBodyParts || (ZaldezoUIIsOnScreen && currentCoins != DorvinoGame.CurrentGame.Player.NrOfCoins))
            {
                StartCoroutine(FadeTo(1.0f, 0.2f));
            }

            UpdateUI();

            HideAfterDelayIfNeeded();
        }

        private void OnShowZaldezoUI(DorvinoEventArgs eventArgs)
        {
            // With no map data the show still goes ahead; only map data whose CoinsAndPartsDisplay
            // is false blocks it.
            if (DorvinoGame.CurrentGame.MapTransition.CurrentMapData && !DorvinoGame.CurrentGame.MapTransition.CurrentMapData.CoinsAndPartsDisplay)
            {
                return;
            }

            this.ZaldezoUIIsOnScreen = true;
            this.explicitlyPresented = false;
            this.DisplayDuration = initialDisplayDuration;
            this.hideCanvasTimelapse = 0.0f;

            // Both counts snap to the player's totals so the display does not count up from old
            // values when it is shown.
            ForceRefreshValues();

            StartCoroutine(FadeTo(1.0f, 0.2f));
        }


        private void OnHideZaldezoUI(DorvinoEventArgs eventArgs)
        {
            this.explicitlyPresented = false;
            this.ZaldezoUIIsOnScreen = false;
            // A zero DisplayDuration turns off the auto-hide until OnShowZaldezoUI restores it,
            // because HideAfterDelayIfNeeded returns early on zero.
            this.DisplayDuration = 0.0f;
            this.hideCanvasTimelapse = 0.0f;

            StartCoroutine(FadeTo(0.0f, 0.2f));
        }

        private void ForceRefreshValues()
        {
            this.currentBodyParts = DorvinoGame.CurrentGame.Player.NrOfBodyParts;
            this.currentCoins = DorvinoGame.CurrentGame.Player.NrOfCoins;

            this.NrBodyPartsText.text = System.Convert.ToString(currentBodyParts);
            this.NrCoinsText.text = System.Convert.ToString(currentCoins);
        }

        private bool IsUpdatingCounts()
        {
            return this.currentBodyParts != DorvinoGame.CurrentGame.Player.NrOfBodyParts || this.currentCoins != DorvinoGame.CurrentGame.Player.NrOfCoins;
        }

        /// <summary>
        /// Only the shown counts are zeroed, not the text, so UpdateUI then counts both back up
        /// from zero to the player's totals.
        /// </summary>
        private void OnResetCoinsDisplay(DorvinoEventArgs eventArgs)
        {
            this.currentBodyParts = 0;
            this.currentCoins = 0;
        }

        private void HandleCoinsAndBodyPartsUIEvent(DorvinoEventArgs eventArgs)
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
            if (!visible && this.IsUpdatingCounts())
            {
                // Clearing the flag lets the auto-hide run once the counts have caught up.
                this.explicitlyPresented = false;
                return;
            }

            this.currentBodyParts = DorvinoGame.CurrentGame.Player.NrOfBodyParts;
            this.currentCoins = DorvinoGame.CurrentGame.Player.NrOfCoins;

            NrBodyPartsText.text = System.Convert.ToString(currentBodyParts);
            NrCoinsText.text = System.Convert.ToString(currentCoins);

            var alpha = visible ? 1.0f : 0.0f;
            StartCoroutine(FadeTo(alpha, 0.2f));
        }

        /// <summary>
        /// Each text field is rewritten only when its value differs from the last one written.
        /// </summary>
        private void UpdateDisplayStrings()
        {
            if (lastBodyParts != this.currentBodyParts)
            {
                NrBodyPartsText.text = System.Convert.ToString(currentBodyParts);
                lastBodyParts = this.currentBodyParts;
            }

            if (lastCoins != currentCoins)
            {
                NrCoinsText.text = System.Convert.ToString(currentCoins);
                lastCoins = currentCoins;
            }
        }

        private void UpdateUI()
        {
            if (this.Canvas.isActiveAndEnabled && !isDuringAnimation)
            {
                // Each step closes a quarter of each gap, and at least 1, in either direction.
                // From 0 toward 100 coins the shown value goes 25, 43, 57, 67, and so on, ending
                // in single steps. Coins and parts move independently, and any movement restarts
                // the hide timer.
                if (this.updateCounterTimelapse > 0.03)
                {
                    if (this.currentBodyParts < DorvinoGame.CurrentGame.Player.NrOfBodyParts)
                    {
                        hideCanvasTimelapse = 0.0f;
                        int gap = DorvinoGame.CurrentGame.Player.NrOfBodyParts - this.currentBodyParts;
                        this.currentBodyParts += Math.Max(gap / 4, 1);
                    }
                    else if (this.currentBodyParts > DorvinoGame.CurrentGame.Player.NrOfBodyParts)
                    {
                        hideCanvasTimelapse = 0.0f;
                        int gap = this.currentBodyParts - DorvinoGame.CurrentGame.Player.NrOfBodyParts;
                        this.currentBodyParts -= Math.Max(gap / 4, 1);
                    }

                    if (currentCoins < DorvinoGame.CurrentGame.Player.NrOfCoins)
                    {
                        hideCanvasTimelapse = 0.0f;
                        int gap = DorvinoGame.CurrentGame.Player.NrOfCoins - currentCoins;
                        currentCoins += Math.Max(gap / 4, 1);
                    }
                    else if (currentCoins > DorvinoGame.CurrentGame.Player.NrOfCoins)
                    {
                        hideCanvasTimelapse = 0.0f;
                        int gap = currentCoins - DorvinoGame.CurrentGame.Player.NrOfCoins;
                        currentCoins -= Math.Max(gap / 4, 1);
                    }

                    UpdateDisplayStrings();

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
            // No auto-hide runs while the display is explicitly presented, while the canvas object
            // is inactive, while isDuringAnimation is set, or when DisplayDuration is zero.
            if (explicitlyPresented || !this.Canvas.gameObject.activeInHierarchy || isDuringAnimation || DisplayDuration == 0.0f)
            {
                return;
            }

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

        /// <summary>
        /// Only the CanvasGroup alpha changes. t grows by elapsed time divided by aTime, so a 0.2
        /// fade lasts about 0.2 of elapsed time, starting from the alpha the group had when the
        /// fade began.
        /// </summary>
        IEnumerator FadeTo(float aValue, float aTime)
        {
            float alpha = this.DisplayCanvasGroup.alpha;
            for (float t = 0.0f; t < 1.0f; t += (DorvinoTime.GetElapsedTime() / aTime))
            {
                float newAlpha = Mathf.Lerp(alpha, aValue, t);
                this.DisplayCanvasGroup.alpha = newAlpha;

                yield return null;
            }

            this.isDuringAnimation = false;
        }

    }
}
