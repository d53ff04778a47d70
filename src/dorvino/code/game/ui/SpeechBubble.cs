/*
 * Pins a speech bubble to a world object and animates it open and closed by scaling its root and
 * tail. Awake caches the child RectTransforms by fixed paths under canvas, and outside play mode
 * Update fetches them again each time. Every Update follows the target, resets the tail placement
 * and pivot, mirrors the text to match CurrentParentOrientation and fixes the root width to
 * MaxWidth. SetTextKey sizes the text and frame to the localized string. Show and Hide run DOTween
 * scale tweens on the root and tail.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using DG.Tweening;

using dorvino.code.game.enums;
using dorvino.code.game.utils;

namespace dorvino.code.game.ui {
    public class SpeechBubble : MonoBehaviour {

        [Header("Positioning")]
        public GameObject WorldTarget;
        public Vector3 BubbleOffset;
        public bool HideOnStart = false;
        public bool Flipped;
        public bool StaticPosition;
        /// <summary>
        /// When nonzero, this is used as the text's x scale; for example, -1 flips the text
        /// horizontally.
        /// </summary>
        public float CurrentParentOrientation;
        [Header("Layout")]
        public int MaxWidth = 300;
        public float Scale = 0.013f;

        public Localize bubbleTextLocalize;
        public TextMeshProUGUI bubbleText;

        public bool FinishedAnimation;

        bool hidden;

        RectTransform bubbleTail;
        RectTransform bubbleTailImage;
        RectTransform bubbleRoot;
        RectTransform bubbleTextTransform;
        VerticalLayoutGroup bubbleRootVLG;
        VerticalLayoutGroup bubbleFrameVLG;

        public void SetTextKey(string textKey) {
            
            // A null key leaves the current text and sizes as they are.
            if (textKey == null) {
                return;
            }
            
            bubbleTextLocalize.SetTerm(textKey);

            // Read right after SetTerm so the width fits the new string. 60 units of MaxWidth are
            // kept back, so with MaxWidth 300 the text is capped at 240, while a 180-wide string
            // keeps its 180.
            float ttW = bubbleText.preferredWidth;

            bool fitsMaxWidth = ttW <= MaxWidth - 60;

            bubbleText.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fitsMaxWidth ? ttW : MaxWidth - 60);
            ((RectTransform)bubbleFrameVLG.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fitsMaxWidth ? ttW : MaxWidth - 60);

        }

        public void Awake() {
            GetReferences();
            hidden = false;

            // HideOnStart is applied only in play mode, so the bubble stays visible while it is
            // edited.
            if (Application.isPlaying) {
                if (HideOnStart) {
                    bubbleTail.localScale = Vector3.zero;
                    bubbleRoot.localScale = Vector3.zero;
                    hidden = true;
                }
            }
        }
        /// <summary>
        /// Depends on the exact child hierarchy canvas/bubble_tail/image and
        /// canvas/bubble_root/bubble_frame/bubble_text.
        /// </summary>
        void GetReferences() {
            bubbleTail = transform.Find("canvas/bubble_tail") as RectTransform;
            bubbleTailImage = transform.Find("canvas/bubble_tail/image") as RectTransform;
            bubbleRoot = transform.Find("canvas/bubble_root") as RectTransform;
            bubbleRootVLG = bubbleRoot.gameObject.GetComponent<VerticalLayoutGroup>();
            bubbleFrameVLG = bubbleRootVLG.transform.Find("bubble_frame").GetComponent<VerticalLayoutGroup>();
            bubbleTextTransform = transform.Find("canvas/bubble_root/bubble_frame/bubble_text") as RectTransform;



        }

        void Update() {
            if (!Application.isPlaying) {
                GetReferences();
            }

            if (WorldTarget == null) {
                // Falls back to following itself, which leaves the position unchanged.
                WorldTarget = this.gameObject;
            }

            transform.position = WorldTarget.transform.position;

            // Tail position, tail image scale and root pivot are overwritten every frame, so
            // changes made to them elsewhere do not last.
            bubbleTail.transform.localPosition = new Vector3(90, 9,0);
            bubbleTailImage.transform.localScale = Vector3.one;
            bubbleRoot.pivot = Vector2.zero;

            if(!StaticPosition) {
                if (CurrentParentOrientation != 0) {
                    bubbleTextTransform.localScale = new Vector2(CurrentParentOrientation,bubbleTextTransform.localScale.y);
                }
            }
            // The root width is forced to MaxWidth every frame, whatever text width SetTextKey
            // chose.
            bubbleRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,MaxWidth);
        }

        public void Show(bool fromzero = false, float targetScale = 1f) {
            // FinishedAnimation becomes true before the tweens have run, so it only records that
            // Show was called.
            FinishedAnimation = false;
            bubbleTail.gameObject.SetActive(true);
            DorvinoEventsHelper.PostUISoundEvent(UISfx.SpeechBubbleOpen);
            float time = 0.5f;
            // With fromzero the bubble grows from nothing; without it, the bubble tweens from its
            // current scale.
            if (fromzero) {
                bubbleRoot.localScale = Vector3.zero;
                bubbleTail.localScale = Vector3.zero;
            }
            EaseGO(bubbleRoot.gameObject, time, targetScale, 0.1f, Ease.OutElastic);
            EaseGO(bubbleTail.gameObject, time, targetScale, 0.1f, Ease.OutElastic);
            hidden = false;

            FinishedAnimation = true;
        }

        /// <summary>
        /// The tween is not stored, so it cannot be stopped here; overshoot sets the amplitude for
        /// elastic eases.
        /// </summary>
        void EaseGO(GameObject go, float time, float targetScale, float overshoot, Ease ease, float delay = 0f) {
            Tween scaleTween = go.transform.DOScale(targetScale, time);
            scaleTween.easeOvershootOrAmplitude = overshoot;
            scaleTween.SetEase(ease);
            scaleTween.SetDelay(delay);
        }

        public void Hide(bool fast = false, float delay = 0f) {
            DorvinoEventsHelper.PostUISoundEvent(UISfx.SpeechBubbleClose);
            float time = 0.5f;
            // fast only zeroes the scale at once; the tween to 0 still runs after the delay.
            if (fast) {
                bubbleRoot.localScale = Vector3.zero;
                bubbleTail.localScale = Vector3.zero;
            }
            EaseGO(bubbleRoot.gameObject, time, 0, 0, Ease.InExpo,delay);
            EaseGO(bubbleTail.gameObject, time, 0, 0, Ease.InExpo,delay);
            hidden = true;
        }
    }
}
