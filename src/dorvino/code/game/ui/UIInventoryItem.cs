/*
 * Shows one inventory slot's sprite; while the passive effect is on, the frame is shown and the
 * image jitters within one unit of its origin, and turning it off hides the frame and re-centres
 * the image.
 */
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game.items;

namespace dorvino.code.game.ui
{
    public class UIInventoryItem : MonoBehaviour
    {
        public Image ImageSlot;
        public RectTransform ActiveFrame;

        private const float PassiveShakeIntensity = 1.0f;
        private const float PassiveShakeSmoothing = 0.5f;
        private bool HasPassiveEffect;

        void Start()
        {
        }

        public void SetHasPassiveEffect(bool value)
        {
            HasPassiveEffect = value;
            ActiveFrame.gameObject.SetActive(value);
        }

        public void SetItemSprite(Sprite s)
        {
            ImageSlot.sprite = s;
        }

        void Update()
        {
            if (HasPassiveEffect)
            {
                Vector2 pos = Random.insideUnitCircle * PassiveShakeIntensity;
                // A factor of 0.5 moves the image halfway each frame; for example, (0,0) toward
                // (0.8,0) lands at (0.4,0).
                ImageSlot.transform.localPosition = Vector3.Lerp(ImageSlot.transform.localPosition, pos, PassiveShakeSmoothing);
            }
            else
            {
                ImageSlot.transform.localPosition = Vector3.zero;
            }
        }
    }
}
