/*
 * Briefly shows the charm stack. A PresentCharmStack event or a new player spawn clears the root's
 * children, activates the canvas and fades the group in; after DisplayDuration seconds it fades
 * out and deactivates. A RefreshCharmUI event only clears the children and resets the x offset.
 * Start caches the callbacks and binds the canvas to the UI camera, and Update then consumes all
 * three events each frame before running the countdown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine;
using dorvino.code.game.utils;
namespace dorvino.code.game.ui
{
    public class UICharmsStackController : MonoBehaviour
    {
        public Canvas Canvas;
        public RectTransform RootRectTransform;
        public CanvasGroup CharmDisplayCanvasGroup;
        /// <summary>
        /// The seconds left before the fade-out; zero or below means no countdown is running.
        /// </summary>
        float timelapse = 0f;

        private const string UniqueName = "charm_stack";
        private float xOffset;

        public float DisplayDuration = 2.0f;

        /// <summary>
        /// Created once in Start, so the same delegates are passed to the event bus every frame.
        /// </summary>
        private engine.systems.DorvinoBusSystem.FrameEventCallback RefreshCharmUI_cb;
        private engine.systems.DorvinoBusSystem.FrameEventCallback PresentCharmStack_cb;
        private engine.systems.DorvinoBusSystem.FrameEventCallback OnNewPlayerSpawned_cb;

        private void Start()
        {
            RefreshCharmUI_cb = RefreshCharmUI;
            PresentCharmStack_cb = PresentCharmStack;
            OnNewPlayerSpawned_cb = OnNewPlayerSpawned;

            Canvas.renderMode = RenderMode.ScreenSpaceCamera;
            Canvas.worldCamera = Globals.Instance.UICamera;
        }

        void Update()
        {
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.RefreshCharmUI, UniqueName, RefreshCharmUI_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.PresentCharmStack, UniqueName, PresentCharmStack_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.NewPlayerSpawned, UniqueName, OnNewPlayerSpawned_cb);

            UpdateCharmsUI();
        }

        private void RefreshCharmUI(DorvinoEventArgs eventArgs)
        {
            // Destroy takes effect at the end of the frame, so the children remain in the
            // hierarchy until then.
            foreach (RectTransform item in RootRectTransform)
            {
                Destroy(item.gameObject);
            }
            xOffset = 0f;
        }

        private void OnNewPlayerSpawned(DorvinoEventArgs eventArgs)
        {
            PresentCharmStack(null);
        }

        private void UpdateCharmsUI()
        {
            // The countdown pauses while the canvas is inactive.
            if (Canvas.isActiveAndEnabled)
            {
                if (timelapse > 0)
                {
                    timelapse -= DorvinoTime.GetElapsedTime();
                    // Falling below zero starts exactly one fade-out, because timelapse stays
                    // negative until the next presentation. For example, 2.0 seconds count down
                    // and the fade starts on the first frame that crosses zero.
                    if (timelapse < 0)
                    {
                        StartCoroutine(FadeTo(0.0f, 0.2f));
                    }
                }
            }
        }

        private void PresentCharmStack(DorvinoEventArgs eventArgs)
        {
            Canvas.gameObject.SetActive(true);

            timelapse = DisplayDuration;
            RefreshCharmUI(null);
            StartCoroutine(FadeTo(1.0f, 0.2f));
        }

        /// <summary>
        /// Lerps from the alpha at the start toward aValue over aTime seconds of game time. For
        /// example, with aTime 0.2 and 0.05 s frames, t takes the values 0, 0.25, 0.5 and 0.75.
        /// Afterwards the canvas stays active only for a non-zero target.
        /// </summary>
        System.Collections.IEnumerator FadeTo(float aValue, float aTime)
        {
            Canvas.gameObject.SetActive(true);
            float alpha = CharmDisplayCanvasGroup.alpha;
            for (float t = 0.0f; t < 1.0f; t += DorvinoTime.GetElapsedTime() / aTime)
            {
                float newAlpha = Mathf.Lerp(alpha, aValue, t);
                CharmDisplayCanvasGroup.alpha = newAlpha;
                yield return null;
            }
            Canvas.gameObject.SetActive(aValue == 0.0f ? false : true);
        }
    }
}
