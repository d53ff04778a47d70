/*
 * Runs the difficulty picker with three cards: story, normal and hardcore. Hovering a card records
 * its difficulty and shows its description lines. A click, the select prompt, or Space or Return
 * while a card is hovered confirms the choice. Confirming writes the matching difficulty to the
 * current save data, closes the menu and notifies the delegate passed in the opening event, while
 * going back closes without writing. currentDifficultyType is the shared state, reset to none on
 * each opening and on every deselect.
 */
using Rewired;
using UnityEngine;
using dorvino.code.engine.ui;
using TMPro;
using I2.Loc;
using dorvino.code.engine;
using dorvino.code.engine.ui.menus;
using dorvino.code.game.behaviours;
using dorvino.code.game.enums;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game
{
    public class DifficultySelectionManager : DorvinoShowHideScreenManager
    {
        [Header("Navigation Controller")]
        public UINavigationController DifficultyTypeNavigationController;

        [Header("Cells")]
        public UINavigationElementDifficultyCard StoryModeCell;
        public UINavigationElementDifficultyCard NormalModeCell;
        public UINavigationElementDifficultyCard HardcoreModeCell;

        [Header("Prompts")]
        public ui.ControllerAwarePrompt SelectComponent;
        public ui.ControllerAwarePrompt BackComponent;

        [Header("Details")]
        public TextMeshProUGUI[] DifficultyDescriptionLines;
        /// <summary>
        /// Holds the hovered card's difficulty, or none when no card is hovered; both confirm paths
        /// read it.
        /// </summary>
        private DifficultyType currentDifficultyType;
        /// <summary>
        /// Receives the chosen and closed notifications. It is taken from the
        /// ShowDifficultySelection event args and kept until the next such event.
        /// </summary>
        private DifficultySelectionManagerDelegate currentDelegate;

        void Start()
        {
            StoryModeCell.ChoiceMade = false;
            NormalModeCell.ChoiceMade = false;
            HardcoreModeCell.ChoiceMade = false;

            AddComponentsTypesCallbacks();

            SelectComponent.OnUserAction += OnSelect;
            BackComponent.OnUserAction += OnBack;
            currentDifficultyType = DifficultyType.none;
        }

        /// <summary>
        /// Undoes the event subscriptions made in Start, prompt by prompt and card by card.
        /// </summary>
        private void Destroy()
        {
            RemoveComponentsTypesCallbacks();

            SelectComponent.OnUserAction -= OnSelect;
            BackComponent.OnUserAction -= OnBack;
        }

        /// <summary>
        /// Runs on every opening, so state from an earlier visit is cleared here as well as in
        /// Start.
        /// </summary>
        protected override void OnMenuAdded(DorvinoEventArgs eventArgs)
        {
            base.OnMenuAdded(eventArgs);

            currentDifficultyType = DifficultyType.none;
            
            StoryModeCell.ChoiceMade = false;
            NormalModeCell.ChoiceMade = false;
            HardcoreModeCell.ChoiceMade = false;

            StoryModeCell.NavController = DifficultyTypeNavigationController;
            NormalModeCell.NavController = DifficultyTypeNavigationController;
            HardcoreModeCell.NavController = DifficultyTypeNavigationController;

            // Other event args still reset the cards, but they leave the player controller and
            // delegate from the previous opening.
            ShowDifficultySelection showDifficultyEventArgs = eventArgs as ShowDifficultySelection;
            if (showDifficultyEventArgs != null)
            {
                Globals.Instance.PostProcEffects.TransitionTo(PostProcType.Regular);
                DorvinoEventsHelper.PostUISoundEvent(UISfx.RadialWheelOpen);
                UpdatePlayerController(showDifficultyEventArgs.PlayerController);
                currentDelegate = showDifficultyEventArgs.DifficultySelectionManagerDelegate;
            }
        }

        public void UpdatePlayerController(PlayerController playerController)
        {
            // playerController is inherited, and the navigation controllers are then rebound to
            // this player's input.
            this.playerController = playerController;

            UpdateNavigationControllers(playerController);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            if (!isVisible)
            {
                return;
            }

            // This keyboard shortcut only confirms while a card is hovered, so it cannot confirm
            // an empty choice.
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
            {
                if (currentDifficultyType != DifficultyType.none)
                {
                    OnSelect(null);
                }
            }
        }

        protected virtual void OnBack(ui.ControllerAwarePrompt sender)
        {
            // The menu closes first. Cards are then marked as chosen only if one was hovered,
            // before the delegate is told the picker was closed.
            CloseMenu();

            if(currentDifficultyType != DifficultyType.none)
            {
                StoryModeCell.ChoiceMade = true;
                NormalModeCell.ChoiceMade = true;
                HardcoreModeCell.ChoiceMade = true;
            }

            if (currentDelegate != null)
            {
                currentDelegate.DifficultyWasClosed();
            }
        }

        /// <summary>
        /// Shared by the select prompt, the keyboard shortcut and card clicks; the last two pass
        /// null as the sender.
        /// </summary>
        protected virtual void OnSelect(ui.ControllerAwarePrompt sender)
        {
            CloseMenu();

            if(currentDifficultyType != DifficultyType.none)
            {
                StoryModeCell.ChoiceMade = true;
                NormalModeCell.ChoiceMade = true;
                HardcoreModeCell.ChoiceMade = true;

                // Maps the card type to the saved mode, with NormalMode stored as
                // DifficultyMode.Default. Any other value writes nothing and leaves the save's
                // difficulty as it was.
                switch (currentDifficultyType)
                {
                    case DifficultyType.StoryMode:
                        DorvinoGame.CurrentGame.GetSaveData().Difficulty = DifficultyMode.StoryMode;
                        break;
                    case DifficultyType.NormalMode:
                        DorvinoGame.CurrentGame.GetSaveData().Difficulty = DifficultyMode.Default;
                        break;
                    case DifficultyType.HardcoreMode:
                        DorvinoGame.CurrentGame.GetSaveData().Difficulty = DifficultyMode.HardcoreMode;
                        break;
                    default:
                        break;
                }
            }

            // The delegate is told a choice was made even when no card was hovered and nothing was
            // written.
            if (currentDelegate != null)
            {
                currentDelegate.DifficultyWasChosen();
            }
        }

        public void OnBackClick()
        {
            OnBack(null);
        }


        /// <summary>
        /// All three cards share the same handlers, and the card passed to each handler tells them
        /// apart.
        /// </summary>
        private void AddComponentsTypesCallbacks()
        {
            StoryModeCell.OnCellSelected += CellSelected;
            StoryModeCell.OnCellDeselected += CellDeselected;
            StoryModeCell.OnCellClicked += CellClicked;

            NormalModeCell.OnCellSelected += CellSelected;
            NormalModeCell.OnCellDeselected += CellDeselected;
            NormalModeCell.OnCellClicked += CellClicked;

            HardcoreModeCell.OnCellSelected += CellSelected;
            HardcoreModeCell.OnCellDeselected += CellDeselected;
            HardcoreModeCell.OnCellClicked += CellClicked;
        }

        private void RemoveComponentsTypesCallbacks()
        {
            StoryModeCell.OnCellSelected -= CellSelected;
            StoryModeCell.OnCellDeselected -= CellDeselected;
            StoryModeCell.OnCellClicked -= CellClicked;

            NormalModeCell.OnCellSelected -= CellSelected;
            NormalModeCell.OnCellDeselected -= CellDeselected;
            NormalModeCell.OnCellClicked -= CellClicked;

            HardcoreModeCell.OnCellSelected -= CellSelected;
            HardcoreModeCell.OnCellDeselected -= CellDeselected;
            HardcoreModeCell.OnCellClicked -= CellClicked;
        }

        private void CellSelected(UINavigationElementDifficultyCard cell)
        {
            currentDifficultyType = cell.DifficultyType;
            UpdateDifficultyDescription();
        }
        /// <summary>
        /// Any deselect resets the type to none. The kept value therefore depends on the old card's
        /// deselect arriving before the new card's select.
        /// </summary>
        private void CellDeselected(UINavigationElementDifficultyCard cell)
        {
            currentDifficultyType = DifficultyType.none;
            UpdateDifficultyDescription();
        }
        /// <summary>
        /// A click confirms currentDifficultyType, the value set by the most recent select, rather
        /// than reading the clicked cell's own type.
        /// </summary>
        private void CellClicked(UINavigationElementDifficultyCard cell)
        {
            OnSelect(null);
        }


        private void UpdateDifficultyDescription()
        {
            // Line i reads key suffix i + 1. With three lines, story mode shows MoreInfo_1,
            // MoreInfo_2 and MoreInfo_3, and null entries are skipped.
            for (int i = 0; i < DifficultyDescriptionLines.Length; i++)
            {
                var descrLine = DifficultyDescriptionLines[i];
                if (descrLine == null)
                {
                    continue;
                }

                switch (currentDifficultyType)
                {
                    // With no hovered card, every line is blanked.
                    case DifficultyType.none:
                        descrLine.SetText(string.Empty);
                        break;
                    case DifficultyType.StoryMode:
                        descrLine.SetText(LocalizedStrings.GetString("UI.SelectDifficulty.StoryMode.MoreInfo_" + (i + 1)));
                        break;
                    case DifficultyType.NormalMode:
                        descrLine.SetText(LocalizedStrings.GetString("UI.SelectDifficulty.NormalMode.MoreInfo_" + (i + 1)));
                        break;
                    case DifficultyType.HardcoreMode:
                        descrLine.SetText(LocalizedStrings.GetString("UI.SelectDifficulty.HardcoreMode.MoreInfo_" + (i + 1)));
                        break;
                    default:
                        break;
                }

                LocalizationManager.AlignText(descrLine);
            }
        }
    }
}
