/*
 * Runs the in-game main menu, which is also shown as the pause menu. When the menu is added, it
 * re-enables play, resets navigation, chooses the post-processing mode and the play button's
 * label, and may open a save-corruption notice. Two navigation controllers, root and help/options,
 * are switched so that one is active at a time. The three notification panels hide both
 * controllers, and closing any of them returns to root. Sub-screens open by posting add-menu
 * events. Play either starts directly or goes through difficulty selection, and the isFirstMenu
 * flag then decides which director call starts the game.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using dorvino.code.game.ui;
using dorvino.code.game.utils;
using DG.Tweening;
using Rewired;

namespace dorvino.code.engine.ui.menus
{
    /// <summary>
    /// Implements the difficulty-selection delegate so the difficulty screen can report back
    /// through DifficultyWasChosen or DifficultyWasClosed.
    /// </summary>
    public class MainMenuScreenManager : DorvinoShowHideScreenManager, game.DifficultySelectionManagerDelegate
    {
        public TextMeshProUGUI versionText;
        public ControllerAwarePrompt versionPrompt;
        public Button PlayGameButton;
        public Button AchievementsButton;
        public game.ExitConfirmationManager ExitConfirmationManager;
        public game.UINavigationController rootNavigationController;
        public game.UINavigationController helpAndOptionsNavigationController;
        public GameObject corruptionNotification;
        public ControllerAwarePrompt corruptionNotificationOk;
        public GameObject iCloudUnavailableNotification;
        public ControllerAwarePrompt iCloudUnavailableNotificationOk;
        public GameObject gameCenterErrorNotification;
        public ControllerAwarePrompt gameCenterErrorNotificationOk;
        public RectTransform contentRoot;
        public TextMeshProUGUI userNameDisplay;
        public ControllerAwarePrompt BackPrompt;
        /// <summary>
        /// Changes only when OnMenuAdded receives UIRequestedEventArgs; other argument types keep
        /// the previous value. StartGame clears it after MenuStartGame, so later resumes from this
        /// menu call StartGameplay instead.
        /// </summary>
        bool isFirstMenu = false;

        /// <summary>
        /// Hides both navigation controllers so only the notice's OK prompt is on screen, then
        /// subscribes to that prompt; CloseCorruptionNotification removes the same handler.
        /// </summary>
        void ShowCorruptionNotification()
        {
            rootNavigationController.gameObject.SetActive(false);
            helpAndOptionsNavigationController.gameObject.SetActive(false);

            corruptionNotification.gameObject.SetActive(true);

            corruptionNotificationOk.OnUserAction += CorruptionNotificationOk_OnUserAction;
        }

        void CorruptionNotificationOk_OnUserAction(ControllerAwarePrompt sender)
        {
            CloseCorruptionNotification();
        }

        /// <summary>
        /// Resets the corrupt flag on the current game and saves before hiding the panel, then
        /// reactivates the root controller through OnBackToRoot.
        /// </summary>
        public void CloseCorruptionNotification()
        {
            DorvinoGame.CurrentGame.ResetCorruptFlag();
            DorvinoGame.SaveCurrentGameData();
            corruptionNotificationOk.OnUserAction -= CorruptionNotificationOk_OnUserAction;
            corruptionNotification.gameObject.SetActive(false);

            OnBackToRoot();   
        }

        /// <summary>
        /// Same show pattern as the corruption notice: both navigation controllers are hidden and
        /// the OK handler is subscribed until CloseiCloudUnavailableNotification removes it.
        /// </summary>
        void ShowiCloudUnavailableNotification()
        {
            rootNavigationController.gameObject.SetActive(false);
            helpAndOptionsNavigationController.gameObject.SetActive(false);

            iCloudUnavailableNotification.gameObject.SetActive(true);

            iCloudUnavailableNotificationOk.OnUserAction += iCloudUnavailableNotificationOk_OnUserAction;
        }

        void iCloudUnavailableNotificationOk_OnUserAction(ControllerAwarePrompt sender)
        {
            CloseiCloudUnavailableNotification();
        }

        /// <summary>
        /// Unlike the corruption notice, closing this one leaves the save data untouched and only
        /// unsubscribes, hides the panel and returns to root.
        /// </summary>
        public void CloseiCloudUnavailableNotification()
        {
            iCloudUnavailableNotificationOk.OnUserAction -= iCloudUnavailableNotificationOk_OnUserAction;
            iCloudUnavailableNotification.gameObject.SetActive(false);

            OnBackToRoot();   
        }

        /// <summary>
        /// Mirrors the iCloud notice for Game Center errors, with its own panel, prompt and handler
        /// pair.
        /// </summary>
        void ShowGameCenterErrorNotification()
        {
            rootNavigationController.gameObject.SetActive(false);
            helpAndOptionsNavigationController.gameObject.SetActive(false);

            gameCenterErrorNotification.gameObject.SetActive(true);

            gameCenterErrorNotificationOk.OnUserAction += GameCenterErrorNotificationOk_OnUserAction;
        }

        void GameCenterErrorNotificationOk_OnUserAction(ControllerAwarePrompt sender)
        {
            CloseGameCenterErrorNotification();
        }

        /// <summary>
        /// Removes the handler before hiding the panel, then reactivates the root controller.
        /// </summary>
        public void CloseGameCenterErrorNotification()
        {
            gameCenterErrorNotificationOk.OnUserAction -= GameCenterErrorNotificationOk_OnUserAction;

            gameCenterErrorNotification.gameObject.SetActive(false);

            OnBackToRoot();   
        }

        /// <summary>
        /// Builds the label from Application.version, so "1.2" gives "v1.2", or "dorvino (demo)
        /// v1.2" when metadata exists and demo mode is set. The MetaData null check guards the
        /// Settings access.
        /// </summary>
        void UpdateVersion()
        {
            if (versionText != null)
            {
                versionText.text = "v" + Application.version;
                
                if(game.utils.DorvinoGame.MetaData != null && game.utils.DorvinoGame.MetaData.Settings.IsDemoMode)
                {
                    versionText.text = "dorvino (demo) v" + Application.version;
                }

                // With a version prompt assigned, the plain text is hidden and the prompt shows
                // the same string instead; pressing that prompt opens the changelog.
                if(versionPrompt != null)
                {
                    versionText.gameObject.SetActive(false);
                    versionPrompt.gameObject.SetActive(true);
                    versionPrompt.TrySetText(versionText.text);
                }
            }
        }

        void UpdateUserDisplayName()
        {
        }

        /// <summary>
        /// Removes the version-prompt handler that OnStart added, using the same null check on the
        /// prompt.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if(versionPrompt)
            {
                versionPrompt.OnUserAction -= VersionPrompt_OnUserAction;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            UpdateVersion();
            UpdateUserDisplayName();

            // Subscribes to the global screen stack so that the version text is rebuilt whenever
            // this menu is shown.
            DorvinoScreenManagement.ScreenManagementGlobals.ScreenStack.ScreenShown += OnMainMenuShown;

            if(versionPrompt)
            {
                versionPrompt.OnUserAction += VersionPrompt_OnUserAction;
            }
        }

        void VersionPrompt_OnUserAction(ControllerAwarePrompt sender)
        {
            OnChangelog();
        }

        /// <summary>
        /// Runs each time the menu is pushed, so state from an earlier visit is reset here. That
        /// includes the Play button, which StartGame disabled.
        /// </summary>
        protected override void OnMenuAdded(DorvinoEventArgs eventArgs)
        {
            base.OnMenuAdded(eventArgs);
            
            UpdateVersion();
            UpdateUserDisplayName();
            OnBackToRoot();
            PlayGameButton.interactable = true;

            rootNavigationController.ResetNavigationData();
            
            // Pause-screen post-processing is the default; the first-menu branch below replaces it
            // with the throne-room mode.
            game.utils.DorvinoGame.Director.EnterMenuMode(PostProcType.PauseScreen, "UI Map");

            var playButtonLocalize = PlayGameButton.GetComponent<I2.Loc.Localize>();

            if (playButtonLocalize != null)
            {
                // The label defaults to resume. Only a first menu on a game that was never started
                // switches it to the start-game term.
                playButtonLocalize.Term = "MainMenu.ResumeGame";
            }

            var eventData = eventArgs as UIRequestedEventArgs;
            if (eventData != null)
            {
                isFirstMenu = eventData.IsFirstMenu;
            }

            if (isFirstMenu)
            {
                if (!game.utils.DorvinoGame.CurrentGame.WasEverStarted && playButtonLocalize != null)
                {
                    playButtonLocalize.Term = "MainMenu.StartGame";
                }

                game.utils.DorvinoGame.Director.EnterMenuMode(PostProcType.ThroneRoom, "UI Map");

                // The corruption notice opens only on the first menu, after the root controller
                // has been activated above, and it hides that controller again.
                if (game.utils.DorvinoGame.CurrentGame.WasMissingOrCorrupt)
                {
                    ShowCorruptionNotification();
                }
            }

            // The version prompt is included in the prompt list only when one is assigned.
            UpdatePrompts(versionPrompt ? new[] { BackPrompt.gameObject, versionPrompt.gameObject } : new[] { BackPrompt.gameObject });

            var quest = game.utils.DorvinoGame.CurrentGame.Narrative.GetQuestState("zaldezo_main_quest");

            // In the quest's endgame chapter, the content moves to x = -260; otherwise it sits at
            // x = 260, both with y at zero.
            if (quest != null && quest.CurrentChapterId == "endgame")
            {
                contentRoot.anchoredPosition = new Vector2(-260, 0);
            }
            else
            {
                contentRoot.anchoredPosition = new Vector2(260, 0);
            }
        }

        private void OnMainMenuShown(string screenName)
        {
			// ScreenShown fires for every screen, so names other than this menu's are ignored.
			if(screenName != MenuName)
			{
				return;
			}

            UpdateVersion();
            UpdateUserDisplayName();
        }

        /// <summary>
        /// Swaps the active controller to help/options and resets its navigation data so that it is
        /// opened fresh.
        /// </summary>
        public void OnHelpAndOptions()
        {
            rootNavigationController.gameObject.SetActive(false);
            helpAndOptionsNavigationController.gameObject.SetActive(true);
            helpAndOptionsNavigationController.ResetNavigationData();

            UpdateVersion();
            UpdateUserDisplayName();
        }

        public void OnBackToRoot()
        {
            rootNavigationController.gameObject.SetActive(true);
            helpAndOptionsNavigationController.gameObject.SetActive(false);

            UpdateVersion();
            UpdateUserDisplayName();
        }

        public void OnCredits()
        {
            DorvinoEventsHelper.PostAddMenuEvent(playerController, dorvino.code.game.Strings.ScreenIds.CreditsMenu);
        }

        public void OnChangelog()
        {
            DorvinoEventsHelper.PostAddMenuEvent(playerController, dorvino.code.game.Strings.ScreenIds.ChangelogMenu);
        }

        /// <summary>
        /// Opens the options screen and resets the root controller's navigation data. The help,
        /// cheats and controller-button handlers follow the same pattern.
        /// </summary>
        public void OnOptionsPressed()
        {
            DorvinoEventsHelper.PostAddMenuEvent(playerController, dorvino.code.game.Strings.ScreenIds.OptionsMenu);
            rootNavigationController.ResetNavigationData();
        }

        public void OnHelpPressed()
        {
            DorvinoEventsHelper.PostAddMenuEvent(playerController, dorvino.code.game.Strings.ScreenIds.HintsMenu);
            rootNavigationController.ResetNavigationData();
        }

        /// <summary>
        /// Closes this menu before asking the director to return to the title screen.
        /// </summary>
        public void OnQuitToTitle()
        {
            CloseMenu();
            game.utils.DorvinoGame.Director.ReturnToTitleScreen();
        }

        public void OnCheatsPressed()
        {
            DorvinoEventsHelper.PostAddMenuEvent(playerController, dorvino.code.game.Strings.ScreenIds.CheatsMenu);
            rootNavigationController.ResetNavigationData();
        }

        public void OnControllerButtonsPressed()
        {
            DorvinoEventsHelper.PostAddMenuEvent(playerController, dorvino.code.game.Strings.ScreenIds.ControllerButtonsMenu);
            rootNavigationController.ResetNavigationData();
        }

        /// <summary>
        /// While the confirmation is open, root navigation and the back prompt are disabled and
        /// isVisible is cleared. OnExitCancel restores all three.
        /// </summary>
        public void OnExitPressed()
        {
            ExitConfirmationManager.gameObject.SetActive(true);
            ExitConfirmationManager.ResetMenu(playerController, this);

            rootNavigationController.enabled = false;
            BackPrompt.enabled = false;
            
            isVisible = false;
        }

        public void OnExitCancel()
        {
            ExitConfirmationManager.gameObject.SetActive(false);
            rootNavigationController.enabled = true;
            BackPrompt.enabled = true;
            isVisible = true;
        }

        public void OnSaveSlot()
        {
            DorvinoEventsHelper.PostAddMenuEvent(playerController, dorvino.code.game.Strings.ScreenIds.SaveSlotsMenu);
        }

        /// <summary>
        /// On the root page, cancel acts like pressing Play, which resumes or starts the game. On
        /// the help/options page, cancel goes back to root.
        /// </summary>
        protected override void OnUserPressedCancel()
        {
            if (rootNavigationController.gameObject.activeSelf)
            {
                PlayGame(PlayGameButton);
            }
            else
            {
                OnBackToRoot();
            }
        }

        /// <summary>
        /// A game that was never started first opens difficulty selection with this object as its
        /// delegate. A chosen difficulty comes back through DifficultyWasChosen into StartGame;
        /// otherwise the game starts directly.
        /// </summary>
        public void PlayGame (Button button)
        {
            if (!game.utils.DorvinoGame.CurrentGame.WasEverStarted)
            {
				var eventArgs = new ShowDifficultySelection
				{
					MenuName = dorvino.code.game.Strings.ScreenIds.DifficultySelectionMenu,
                    IsFirstMenu = false,
					DifficultySelectionManagerDelegate = this,
					PlayerController = playerController,
				};

                // Passes the ShowDifficultySelection arguments, which carry the delegate and the
                // player controller, along with the add-menu event.
                DorvinoEventsHelper.PostAddMenuEvent(playerController, dorvino.code.game.Strings.ScreenIds.DifficultySelectionMenu, eventArgs, false);
            }
            else
            {
                StartGame();
            }
        }

        /// <summary>
        /// Disables Play before closing the menu so a second press can't start again; OnMenuAdded
        /// re-enables it.
        /// </summary>
        void StartGame()
        {
            PlayGameButton.interactable = false;
            CloseMenu();

            // A first-menu start goes through MenuStartGame and clears the flag; every other start
            // resumes through StartGameplay(true).
            if(isFirstMenu)
            {
                game.utils.DorvinoGame.Director.MenuStartGame();
                isFirstMenu = false;
            }
            else
            {
                game.utils.DorvinoGame.Director.StartGameplay(true);
            }
        }

        public void OnAchievementsPressed()
        {
            DorvinoEventsHelper.PostAddMenuEvent(playerController, dorvino.code.game.Strings.ScreenIds.AchievementsMenu);
        }

        public void OnQuitToTitleScreen (Button button)
        {
        }

        public void OnQuitToDesktop ()
        {
            // Calls Unity's Application.Quit to exit the application.
            Application.Quit();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
        }

        public void DifficultyWasChosen()
        {
            StartGame();
        }

        /// <summary>
        /// Closing difficulty selection without a choice leaves this menu as it was.
        /// </summary>
        public void DifficultyWasClosed()
        {
        }
    }
}
