/*
 * Relays confirm and cancel for a breakdown, whether they come from two controller-aware prompts
 * or from button clicks, to a delegate supplied by ResetMenu. Start subscribes the prompts.
 * ResetMenu stores the delegate and gives both prompts the player controller. It has to run before
 * either action, because both handlers call the stored delegate.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

namespace dorvino.code.game
{
    public class BreakdownConfirmationManager : MonoBehaviour
    {
        [Header("Action Prompts")]
        public ControllerAwarePrompt ConfirmActionPrompt;

        public ControllerAwarePrompt CancelActionPrompt;

        private BreakdownConfirmationMenuDelegate inventoryManager;

        // Start is called before the first frame update
        void Start()
        {
            ConfirmActionPrompt.OnUserAction += OnBreakdown;
            CancelActionPrompt.OnUserAction += OnCancelCraft;
        }


        private void Destroy()
        {
            ConfirmActionPrompt.OnUserAction -= OnBreakdown;
            CancelActionPrompt.OnUserAction -= OnCancelCraft;
        }

        public void ResetMenu(PlayerController playerController, BreakdownConfirmationMenuDelegate inventoryManager)
        {
            this.inventoryManager = inventoryManager;
            // Update controls
            ConfirmActionPrompt.SetPlayerController(playerController, 0f);
            CancelActionPrompt.SetPlayerController(playerController, 0f);
        }

        public void OnBreakClick()
        {
            OnBreakdown(null);
        }

        public void OnCancelBreakClick()
        {
            OnCancelCraft(null);
        }

        /// <summary>
        /// The sender is ignored, so the click path passing null behaves the same as the prompt
        /// path.
        /// </summary>
        private void OnBreakdown(ControllerAwarePrompt sender)
        {
           inventoryManager.ConfirmBreakdown();
        }

        private void OnCancelCraft(ControllerAwarePrompt sender)
        {
            inventoryManager.CancelBreakdown();
        }
    }
}
