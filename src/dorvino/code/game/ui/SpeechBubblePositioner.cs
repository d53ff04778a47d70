/*
 * Each LateUpdate this clamps a bubble's local position inside its canvas, leaving a titleOffset
 * margin, and slides the tail along the text so it stays on screen. The tail faces right on the
 * left half of the canvas and left on the right half, unless one of the force flags is set.
 */
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game.utils;

namespace dorvino.code.game.ui {

    public class SpeechBubblePositioner : MonoBehaviour {

        public float prefferedTailRelativePosition = 0.25f;
        public bool forceFaceRight;
        public bool forceFaceLeft;
        public Image tailImage;
        public RectTransform textRect;
        public RectTransform slidingRect;
        const float titleOffset = 50f;

        void LateUpdate() {
            ComputePositions();
        }

        public void ComputePositions() {

            RectTransform rt = GetComponent<RectTransform>();
            Vector3 pos = rt.localPosition;
            RectTransform canvasRt = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
            Vector2 canvasSize = canvasRt.sizeDelta;
            Vector2 bottomLeft = -canvasSize * 0.5f + titleOffset * Vector2.one;
            Vector2 topRight = canvasSize * 0.5f - titleOffset * Vector2.one;
            // The top limit is lowered by the text height, this rect's height and two more offsets
            // so the content fits below the canvas top.
            topRight.y = topRight.y - (textRect.sizeDelta.y + rt.sizeDelta.y + titleOffset + titleOffset);
            pos = Vector2.Max(pos, bottomLeft);
            pos = Vector2.Min(pos, topRight);
            rt.localPosition = pos;

            // Example: at x = -200 with bottomLeft.x = -910 this gives -710, which is as far left
            // as the tail may slide.
            float minTailPos = -(pos.x - bottomLeft.x);
            float maxTailPos = -textRect.sizeDelta.x + (topRight.x - pos.x);

            Vector2 slidingPos = slidingRect.anchoredPosition;
            Vector3 largeScale = tailImage.rectTransform.localScale;


            if (pos.x < 0 || forceFaceRight) {
                largeScale.x = 1;
                // The preferred spot is a fraction of the text width to the left, for example
                // 0.25*400 = 100, but never past minTailPos.
                slidingPos.x = Mathf.Max(minTailPos, -textRect.sizeDelta.x * (prefferedTailRelativePosition)); 
            }
            else if (pos.x > 0 || forceFaceLeft) {
                largeScale.x = -1;
                slidingPos.x = Mathf.Min(maxTailPos, -textRect.sizeDelta.x * (1f - prefferedTailRelativePosition)); ;
            }

            slidingRect.anchoredPosition = slidingPos;

            tailImage.rectTransform.localScale = largeScale;
        }
    }
}
