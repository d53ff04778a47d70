/*
 * Connects a confirm prompt and a cancel prompt to a key-remapping manager: confirming resets the
 * keys to defaults, and cancelling closes the reset screen. The prompt events are subscribed in
 * Start. ResetMenu must supply the remapping manager before either action fires, because both
 * handlers call it.
 */
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.ui;

namespace dorvino.code.game
{

    public class KeysResetToDefaultsManager : MonoBehaviour
    {
        [Header("Action Prompts")]
        public ControllerAwarePrompt ConfirmActionPrompt;
        public ControllerAwarePrompt CancelActionPrompt;
        
        private UIControllsMapperPC RemappingManager;

        void Start()
        {
            ConfirmActionPrompt.OnUserAction += OnReset;
            CancelActionPrompt.OnUserAction += OnCancelReset;
        }
        void Destroy()
        {
            ConfirmActionPrompt.OnUserAction -= OnReset;
            CancelActionPrompt.OnUserAction -= OnCancelReset;
        }

        public void ResetMenu(PlayerController playerController, UIControllsMapperPC remappingManager)
        {
            RemappingManager = remappingManager;
            ConfirmActionPrompt.SetPlayerController(playerController, 0f);
            CancelActionPrompt.SetPlayerController(playerController, 0f);
        }

        /// <summary>
        /// Entry points for UI buttons; null stands in for the sender, which neither handler reads.
        /// </summary>
        public void OnResetClick()
        {
            OnReset(null);
        }

        public void OnCancelResetClick()
        {
            OnCancelReset(null);
        }

        private void OnReset(ControllerAwarePrompt sender)
        {
            RemappingManager.ResetKeys();
        }

        private void OnCancelReset(ControllerAwarePrompt sender)
        {
            RemappingManager.CloseResetToDefaultsScreen();
        }
    }
}
