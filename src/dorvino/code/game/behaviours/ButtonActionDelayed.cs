/*
 * Keeps a UI button non-interactable after each Initialize until a per-update countdown passes
 * zero.
 */
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine;

namespace dorvino.code.game.behaviours
{
    /// <summary>
    /// Disable button interraction for N frames - prevent push Action twice
    /// </summary>
    [RequireComponent(typeof(Button))]
    class ButtonActionDelayed :DorvinoBehaviour
    {
        private float remainingFrames = 0f;        
        private Button button;

        /// <summary>
        /// Counts updates, not seconds: with 1 the button becomes interactable on the second update
        /// after Initialize, and with 0 on the first.
        /// </summary>
        public float NrFrames = 1.0f; 
        public override void GetReferences()
        {
            base.GetReferences();
            button = GetComponent<Button>();
            button.interactable = false;
        }

        public override void Initialize()
        {
            base.Initialize();

            button.interactable = false;
            remainingFrames = NrFrames;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Once below zero the countdown stops, so interactable is turned on only once per
            // Initialize.
            if (remainingFrames < 0)
                return;

            remainingFrames--;
            if(remainingFrames <0)
            {
                button.interactable = true;
            }
        }
    }
}
