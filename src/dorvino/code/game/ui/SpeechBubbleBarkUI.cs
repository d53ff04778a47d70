/*
 * Extends the Dialogue System's standard bark UI so each bark pops the bubble root in with an
 * elastic scale tween and each hide shrinks it out, with open and close sounds.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using DG.Tweening;

using dorvino.code.game.enums;
using dorvino.code.game.utils;

namespace dorvino.code.game.ui {

    public class SpeechBubbleBarkUI : StandardBarkUI {

        [Header("Layout")]
        public bool HideOnStart = false;
        public bool Flipped;

        [Header("Animated Elements")]
        public RectTransform bubbleRoot;
        public RectTransform canvasTransform;


        public override void Bark(Subtitle subtitle) {

            base.Bark(subtitle);

            float time = 0.5f;
            DorvinoEventsHelper.PostUISoundEvent(UISfx.SpeechBubbleOpen);
            // Zeroing the scale first makes every bark grow from nothing, even if the previous
            // bubble was still showing.
            bubbleRoot.localScale = Vector3.zero;
            EaseGO(bubbleRoot.gameObject, time, 1f, 0.1f, Ease.OutElastic);
        }

        public override void Hide() {

            float time = 0.5f;
            DorvinoEventsHelper.PostUISoundEvent(UISfx.SpeechBubbleClose);
            EaseGO(bubbleRoot.gameObject, time, 0, 0, Ease.InExpo);

            // base.Hide runs as soon as the shrink tween starts, not after it finishes.
            base.Hide();
        }

        public void Awake() {
            // Applied only in play mode, so the scale stays as set while editing.
            if (Application.isPlaying) {
                if (HideOnStart) {
                    bubbleRoot.localScale = Vector3.zero;
                }
            }
        }

        void EaseGO(GameObject go, float time, float targetScale, float overshoot, Ease ease, float delay = 0f) {
            Tween scaleTween = go.transform.DOScale(targetScale, time);
            scaleTween.easeOvershootOrAmplitude = overshoot;
            scaleTween.SetEase(ease);
            scaleTween.SetDelay(delay);
        }
    }
}
