/*
 * Connects the confirm and cancel prompts of the crafting confirmation step to a CraftingManager.
 * Confirm calls Craft and cancel calls HideCraftingConfirmation. ResetMenu must run before either
 * action, because it supplies the manager both handlers call and binds the prompts to the player's
 * controller.
 */
using System;
using UnityEngine;
using TMPro;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using dorvino.code.game.ui;
using dorvino.code.game.scriptableobjects.crafting;

namespace dorvino.code.game
{
    public class CraftingConfirmationManager : MonoBehaviour
    {
        [Header("Action Prompts")]
        public ControllerAwarePrompt        ConfirmActionPrompt;
        public ControllerAwarePrompt        CancelActionPrompt;

        /// <summary>
        /// Set only by ResetMenu and null until then.
        /// </summary>
        private CraftingManager             craftingManager;

        private void Start() {
            ConfirmActionPrompt.OnUserAction += OnCraft;
            CancelActionPrompt.OnUserAction += OnCancelCraft;
        }

        private void Destroy() {
            ConfirmActionPrompt.OnUserAction -= OnCraft;
            CancelActionPrompt.OnUserAction -= OnCancelCraft;
        }

        public void ResetMenu(PlayerController playerController, CraftingManager craftingManager)
        {
            this.craftingManager = craftingManager;
            ConfirmActionPrompt.SetPlayerController(playerController, 0f);
            CancelActionPrompt.SetPlayerController(playerController, 0f);
        }

        /// <summary>
        /// Button-click entries pass null as the sender, which the handlers ignore.
        /// </summary>
        public void OnCraftClick() {
            OnCraft(null);
        }

        public void OnCancelCraftClick() {
            OnCancelCraft(null);
        }

        private void OnCraft(ControllerAwarePrompt sender)
        {
            craftingManager.Craft();
        }

        private void OnCancelCraft(ControllerAwarePrompt sender)
        {
            craftingManager.HideCraftingConfirmation();
        }
    }
}
