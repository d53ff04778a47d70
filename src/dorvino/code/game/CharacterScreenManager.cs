/*
 * Runs a tabbed character screen whose inventory, profile, quests and help pages are shown one at
 * a time, chosen by the CharacterScreenType field. When the menu is added it enters menu mode and
 * passes the player controller to the sub-menus. It then resets them and picks the starting tab
 * from the event arguments. The left and right prompts cycle through the tabs with wrap-around,
 * and every tab change goes through UpdateUIState, which recolours the top-bar labels and toggles
 * the pages. Releasing the character-screen button while the screen is visible posts a request to
 * remove this menu, and closing returns the director to gameplay.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine;
using dorvino.code.engine.ui.menus;
using dorvino.code.game;
using dorvino.code.game.ui;
using dorvino.code.game.utils;

namespace dorvino.code.game
{
    public class CharacterScreenManager : DorvinoShowHideScreenManager
    {
        [Header("Screens")]
        public GameObject InventoryScreen;
        public GameObject ProfileScreen;
        public GameObject QuestsScreen;
        public GameObject HelpScreen;

        [Header("Menu Managers")]
        public InventoryMenuManager InventoryManager;
        public ProfileMenuManager ProfileManager;
        public QuestMenuManager QuestMenuManager;

        [Header("Top bar")]
        public TextMeshProUGUI InventoryButtonText;
        public TextMeshProUGUI ProfileButtonText;
        public TextMeshProUGUI QuestsButtonText;
        public TextMeshProUGUI HelpButtonText;

        public ControllerAwarePrompt LeftTab;
        public ControllerAwarePrompt RightTab;

        [Header("Actions Prompts")]
        public ControllerAwarePrompt InventoryClosePrompt;

        public ControllerAwarePrompt ProfileClosePrompt;
        public ControllerAwarePrompt QuestsClosePrompt;
        public ControllerAwarePrompt HelpClosePrompt;

        private CharacterScreenType CharacterScreenType;
        /// <summary>
        /// Not set within this class; while it is true, each ListenToUserInput pass hides the mouse
        /// cursor.
        /// </summary>
        [HideInInspector] public bool FavMenuIsOnScreen = false;

        protected override void OnStart()
        {
            base.OnStart();
            LeftTab.OnUserAction += ChangeTabToLeft;
            RightTab.OnUserAction += ChangeTabToRight;
        }

        protected override void OnDestroy()
        {
            LeftTab.OnUserAction -= ChangeTabToLeft;
            RightTab.OnUserAction -= ChangeTabToRight;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // While a controller disconnect is being handled, the close-button check is skipped
            // for that frame.
            if (UIControllerDisconnect.disconnectInProgress)
                return;

            // GetButtonUp fires on release, so one press posts one removal request rather than one
            // per held frame.
            if (isVisible && playerController.PlayerInput.GetButtonUp("CharacterScreen"))
            {
                // Closing goes through the global event system by menu name rather than calling
                // CloseMenu directly.
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.RemoveMenu, new UIRequestedEventArgs
                {
                    MenuName = "character_menu"
                });
            }
        }

        protected override void ListenToUserInput()
        {
            base.ListenToUserInput();

            if (FavMenuIsOnScreen)
            {
                Cursor.visible = false;
            }
        }

        public void OnCloseClicked()
        {
            CloseMenu();
        }

        protected override void OnMenuAdded(DorvinoEventArgs eventArgs)
        {
            base.OnMenuAdded(eventArgs);
            DorvinoGame.Director.EnterMenuMode(PostProcType.Regular, "UI Map");

            UpdatePrompts(new GameObject[]
                {LeftTab.gameObject, RightTab.gameObject, InventoryClosePrompt.gameObject, ProfileClosePrompt.gameObject, QuestsClosePrompt.gameObject, HelpClosePrompt.gameObject});

            ProfileManager.SetupPlayerStats(playerController);

            // Update the player controller first
            InventoryManager.UpdatePlayerController(playerController);

            QuestMenuManager.ResetMenu();
            // The profile is reset with null here; UpdateUIState later resets it again with the
            // real player controller once a tab is chosen.
            ProfileManager.ResetMenu(null);
            InventoryManager.ResetMenu();

            // Force tab
            var presentCharacterScreenEventArgs = eventArgs as PresentCharacterScreenEventArgs;
            // Null arguments or arguments of another type fall back to the inventory tab. A screen
            // type not listed in the switch leaves the previous tab in place, and UpdateUIState is
            // not called.
            if (presentCharacterScreenEventArgs == null)
            {
                InventoryTabSelected();
            }
            else
            {
                switch (presentCharacterScreenEventArgs.ScreenType)
                {
                    case CharacterScreenType.CharacterScreenTypeInventory:
                    {
                        InventoryTabSelected();
                        break;
                    }
                    case CharacterScreenType.CharacterScreenTypeProfile:
                    {
                        ProfileTabSelected();
                        break;
                    }
                    case CharacterScreenType.CharacterScreenTypeQuests:
                    {
                        QuestsTabSelected();
                        break;
                    }
                    case CharacterScreenType.CharacterScreenTypeHelp:
                    {
                        HelpTabSelected();
                        break;
                    }
                }
            }
        }

        protected override void OnMenuClosing()
        {
            base.OnMenuClosing();
            DorvinoGame.Director.DoGameplay(true);
        }

        private void ChangeTabToLeft(ControllerAwarePrompt sender)
        {
            // The index wraps within the count of enum names. If the enum has four names, moving
            // left from 0 gives -1, which wraps to 3.
            var numberOfTabs = System.Enum.GetNames(typeof(CharacterScreenType)).Length;
            var newScreenIndex = (int)CharacterScreenType;
            --newScreenIndex;
            newScreenIndex = newScreenIndex >= 0 ? newScreenIndex : (numberOfTabs - 1);

            CharacterScreenType = (CharacterScreenType)newScreenIndex;
            UpdateUIState();
        }

        private void ChangeTabToRight(ControllerAwarePrompt sender)
        {
            var numberOfTabs = System.Enum.GetNames(typeof(CharacterScreenType)).Length;
            var newScreenIndex = (int)CharacterScreenType;
            ++newScreenIndex;
            // Moving right past the last index wraps to 0; with four names, 3 becomes 4, which is
            // not below 4, so it becomes 0.
            newScreenIndex = newScreenIndex >= numberOfTabs ? 0 : newScreenIndex;

            CharacterScreenType = (CharacterScreenType)newScreenIndex;
            UpdateUIState();
        }

        public void InventoryTabSelected()
        {
            CharacterScreenType = CharacterScreenType.CharacterScreenTypeInventory;
            UpdateUIState();
        }

        public void ProfileTabSelected()
        {
            CharacterScreenType = CharacterScreenType.CharacterScreenTypeProfile;
            UpdateUIState();
        }

        public void QuestsTabSelected()
        {
            CharacterScreenType = CharacterScreenType.CharacterScreenTypeQuests;
            UpdateUIState();
        }

        public void HelpTabSelected()
        {
            CharacterScreenType = CharacterScreenType.CharacterScreenTypeHelp;
            UpdateUIState();
        }

        private void UpdateUIState()
        {
            // The active tab label uses a brighter, fully opaque tint; the other labels use a
            // darker tint at 0.5 alpha.
            var enabledText = new Color(0.99f, 0.96f, 0.75f, 1f);
            var disabledText = new Color(0.79f, 0.76f, 0.55f, 0.5f);

            InventoryButtonText.color =
                CharacterScreenType == CharacterScreenType.CharacterScreenTypeInventory ? enabledText : disabledText;
            ProfileButtonText.color =
                CharacterScreenType == CharacterScreenType.CharacterScreenTypeProfile ? enabledText : disabledText;
            QuestsButtonText.color =
                CharacterScreenType == CharacterScreenType.CharacterScreenTypeQuests ? enabledText : disabledText;
            HelpButtonText.color =
                CharacterScreenType == CharacterScreenType.CharacterScreenTypeHelp ? enabledText : disabledText;

            // Exactly one page is active when the type is one of these four values; any other
            // value hides all four.
            InventoryScreen.SetActive(CharacterScreenType == CharacterScreenType.CharacterScreenTypeInventory);
            QuestsScreen.SetActive(CharacterScreenType == CharacterScreenType.CharacterScreenTypeQuests);
            HelpScreen.SetActive(CharacterScreenType == CharacterScreenType.CharacterScreenTypeHelp);
            ProfileScreen.SetActive(CharacterScreenType == CharacterScreenType.CharacterScreenTypeProfile);

            // The profile manager is reset on every tab change, not only when the profile tab is
            // shown.
            ProfileManager.ResetMenu(playerController);
        }

        /// <summary>
        /// Turns tab switching on or off by setting the enabled flag of both tab prompt components
        /// together.
        /// </summary>
        public void EnableTabNavigation(bool isEnable)
        {
            RightTab.enabled = isEnable;
            LeftTab.enabled = isEnable;
        }
    }
}
