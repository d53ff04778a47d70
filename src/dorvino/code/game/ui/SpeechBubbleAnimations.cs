/*
 * Scales the RectTransform this sits on up or down with DOTween and plays the open or close sound.
 * It keeps one active tween, so a new show or hide kills any tween still running.
 */
using UnityEngine;
using DG.Tweening;

using dorvino.code.game.enums;
using dorvino.code.game.utils;

namespace dorvino.code.game.ui {

    public class SpeechBubbleAnimations : MonoBehaviour {

        public float Duration = 0.5f;

        RectTransform rootTransform;

        Tween activeTween;

        public void Awake() {
            rootTransform = GetComponent<RectTransform>();
        }

        public void ShowBubble() {
            DorvinoEventsHelper.PostUISoundEvent(UISfx.SpeechBubbleOpen);
            // Opening takes half of Duration, for example 0.25 s for the default 0.5, while
            // closing takes the full Duration.
            EaseGOScale(rootTransform.gameObject, Duration * 0.5f, 1f, 0f, Ease.OutExpo);
        }

        public void HideBubble() {
            DorvinoEventsHelper.PostUISoundEvent(UISfx.SpeechBubbleClose);
            EaseGOScale(rootTransform.gameObject, Duration, 0, 0, Ease.InExpo);
        }

        /// <summary>
        /// Snaps to zero without a tween; a tween that is still running is not killed and goes on
        /// changing the scale.
        /// </summary>
        public void StayHidden() {
            rootTransform.localScale = Vector3.zero;
        }

        public void AnimationEnd() { 
            
        }

        void EaseGOScale(GameObject go, float time, float targetScale, float overshoot, Ease ease) {
            if (activeTween != null) {
                activeTween.Kill();
            }
            activeTween = go.transform.DOScale(targetScale, time);
            activeTween.easeOvershootOrAmplitude = overshoot;
            activeTween.SetEase(ease);
        }
    }
}
