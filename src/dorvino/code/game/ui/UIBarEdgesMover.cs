/*
 * Keeps this element at the fill edge of its parent bar every frame. The x position is the parent
 * width times the fill amount plus Offset, multiplied by FillDirection. For example, width 200,
 * fill 0.25 and offset 5 give 55, or -55 with direction -1. The parent must have an Image and a
 * RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;
namespace dorvino.code.game.ui
{
    public class UIBarEdgesMover : MonoBehaviour
    {
        public float Offset;
        public int FillDirection = 1;
        private Image ParentUIBarImage;
        private RectTransform parentRectTransform;
        private RectTransform rectTransform;

        private void Start()
        {
            ParentUIBarImage = transform.parent.GetComponent<Image>();
            parentRectTransform = transform.parent.GetComponent<RectTransform>();
            rectTransform = this.GetComponent<RectTransform>();
        }

        // Update is called once per frame
        void Update()
        {
            // Only x changes; y and z are kept as they are.
            rectTransform.localPosition =
                new Vector3(
                    (parentRectTransform.rect.width * ParentUIBarImage.fillAmount + Offset) * FillDirection,
                    rectTransform.localPosition.y,
                    rectTransform.localPosition.z
                );
        }
    }
}
