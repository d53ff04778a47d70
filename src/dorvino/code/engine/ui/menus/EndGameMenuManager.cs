/*
 * Runs the end-of-game screen. On opening it puts the director into menu mode and hides a bottom
 * bar until input arrives on a later frame. The Credits prompt opens the credits menu on top. The
 * Back prompt or cancel closes this screen and asks the director for the main menu, and closing
 * the screen also calls DoGameplay(true).
 */
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine.ui;
using dorvino.code.game.behaviours;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

namespace dorvino.code.engine.ui.menus
{
    class EndGameMenuManager : DorvinoShowHideScreenManager
    {
        public GameObject BottomBar;
        public ControllerAwarePrompt CreditsButton;
        public ControllerAwarePrompt BackButton;

        /// <summary>
        /// The prompt handlers are subscribed in Unity's Start, separately from the base OnStart.
        /// </summary>
        private void Start()
        {
           CreditsButton.OnUserAction += CreditsButton_OnUserAction;
           BackButton.OnUserAction += BackButton_OnUserAction;        
        }

        private void BackButton_OnUserAction(ControllerAwarePrompt sender)
        {
          OnBackPressed();
        }

        private void CreditsButton_OnUserAction(ControllerAwarePrompt sender)
        {
          OnCreditsPressed();
        }

        protected override void OnUserPressedCancel()
        {
          OnBackPressed();
        }

        protected override void OnMenuAdded(DorvinoEventArgs eventArgs)
        {
          base.OnMenuAdded(eventArgs);
          CreditsButton.SetPlayerController(this.playerController);
          BackButton.SetPlayerController(this.playerController);
          BottomBar.gameObject.SetActive(false);

          DorvinoGame.Director.EnterMenuMode(PostProcType.None, "UI Map");
        }

    protected override void OnMenuClosing()
    {
      base.OnMenuClosing();

      DorvinoGame.Director.DoGameplay(true);
    }

    protected override void OnUpdate()
        {
            base.OnUpdate();
            if (!isVisible)
            {
            return;
            }

      if (!BottomBar.gameObject.activeInHierarchy)
      {
        // Input is checked only while the bar is hidden, so the first frame with input reveals it
        // and later input is ignored here.
        if (DorvinoInput.HasInputThisFrame())
        {
          BottomBar.gameObject.SetActive(true);
        }
      }
        }
    public void OnCreditsPressed()
        {
      DorvinoEventsHelper.PostAddMenuEvent(playerController, "credits_menu", null);
      }

    /// <summary>
    /// The cancel override and the Back prompt both end here.
    /// </summary>
    public void OnBackPressed()
    {
      CloseMenu();

      DorvinoGame.Director.DoMenuFromGameplay(playerController, "main_menu");
    }
  }
}
