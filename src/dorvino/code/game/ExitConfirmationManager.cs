/*
 * Handles the exit confirmation prompt: confirming quits the application, and cancelling hands
 * control back to the main menu manager given in ResetMenu. ResetMenu binds both prompts to a
 * player, and the click methods route mouse clicks to the same handlers with a null sender.
 */
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.ui;
using dorvino.code.engine.ui.menus;
namespace dorvino.code.game
{
    public class ExitConfirmationManager : MonoBehaviour
    {
        [Header("Action Prompts")]
        public ControllerAwarePrompt ConfirmActionPrompt;
        public ControllerAwarePrompt CancelActionPrompt;
        MainMenuScreenManager mainMenuManager;

        void Start()
        {
            ConfirmActionPrompt.OnUserAction += ExitConfirm;
            CancelActionPrompt.OnUserAction += ExitCancel;
        }

        void Destroy()
        {
            ConfirmActionPrompt.OnUserAction -= ExitConfirm;
            CancelActionPrompt.OnUserAction -= ExitCancel;
        }

        public void ResetMenu(PlayerController playerController, MainMenuScreenManager MainMenuManager)
        {
            // Kept so that cancel can report back. Before ResetMenu it is unset, and cancel does
            // nothing.
            mainMenuManager = MainMenuManager;
            ConfirmActionPrompt.SetPlayerController(playerController);
            CancelActionPrompt.SetPlayerController(playerController);
        }

        public void ExitConfirmClick()
        {
            ExitConfirm(null);
        }
        public void ExitCancelClick()
        {
            ExitCancel(null);
        }
        public void ExitConfirm(ControllerAwarePrompt sender)
        {
            // Application.Quit has no effect inside the Unity editor.
            Application.Quit();
        }
        public void ExitCancel(ControllerAwarePrompt sender)
        {
            if (mainMenuManager)
            {
                mainMenuManager.OnExitCancel();
            }
        }
    }
}
