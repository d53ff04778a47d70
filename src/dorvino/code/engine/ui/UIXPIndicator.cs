/*
 * Animates an XP bar image toward the XPRatio of the CharacterStats given through SetStats, easing
 * the fill a little more each frame until it reaches the target.
 */
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.engine.ui
{
    class UIXPIndicator : MonoBehaviour
    {
        private string UniqueName = "UIXPIndicator";

        public Image XPIndicator;
        public float XPFillSpeed = 0.3f;

        private CharacterStats zaldezoStats;
        /// <summary>
        /// Lerp factor that grows each frame while the bar is moving; it is reset to zero only once
        /// the bar reaches its target.
        /// </summary>
        private float updatetimelapse;

        public void SetStats(CharacterStats stats)
        {
            zaldezoStats = stats;
        }

        private void Update()
        {
            // The bar only moves while a stats object is set and the fill differs from the ratio.
            if (zaldezoStats && XPIndicator.fillAmount != zaldezoStats.XPRatio)
            {
                var desiredFillAmount = zaldezoStats.XPRatio;

                // increase timelpase
                updatetimelapse += DorvinoTime.GetElapsedTime() * XPFillSpeed;

                // interpolate bar
                var currentFillAmount = Mathf.Lerp(XPIndicator.fillAmount, desiredFillAmount, updatetimelapse);
                XPIndicator.fillAmount = currentFillAmount;

                // end interpolation if already reached desired one
                if (XPIndicator.fillAmount >= desiredFillAmount)
                {
                    XPIndicator.fillAmount = zaldezoStats.XPRatio;
                    updatetimelapse = 0;
                }
            }
        }
    }
}
