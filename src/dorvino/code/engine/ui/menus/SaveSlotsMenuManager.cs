/*
 * Runs the save-slot menu. It builds one card per saved summary, plus an empty slot card while
 * fewer than MAX_SAVE_SLOTS exist. Triggering the active slot closes the menu. Another used slot
 * is activated and loaded after the cards animate away. An empty slot leads to a story listing,
 * whose choice creates a new save and loads it. Delete and reset pass through confirmation screens
 * that lock navigation and closing. An asynchronous delete sets saveOperationInProgress and fades
 * a dimmer, and that flag blocks cancel, selection and confirmations until the dimmer has faded
 * out again.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.scriptable_objects.narrative;
using dorvino.code.game.ui;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;
using DorvinoScreenManagement;

namespace dorvino.code.engine.ui.menus
{
    public class SaveSlotsMenuManager : DorvinoShowHideScreenManager
    {
        /// <summary>
        /// Set by StartSaveOperation and cleared only when the fade-out completes or
        /// ForceStopSaveOperation runs, so input stays blocked for the whole fade-out.
        /// </summary>
        public bool saveOperationInProgress { get; private set; }
        /// <summary>
        /// With 3 summaries, slots 0 to 2 get cards and slot 3 gets an empty card; with 5 summaries
        /// no empty card is added.
        /// </summary>
        public const int MAX_SAVE_SLOTS = 5;

        public Canvas SaveSlotsCanvas;
        public UINavigationController NavController;
        public GameObject SaveSlotCard;
        public GameObject StoryCard;
        public GameObject CardRoot;
        public float DropAnimationDuration = 2f;
        public float SpaceBetweenCards = 20f;
        public GameObject CanvasCenter;
        public CanvasGroup MakeAChoiceIndicator;
        public CanvasGroup ChooseStoryIndicator;
        public Image ScreenDimmer;
        public GameObject DeleteConfirmationScreen;
        public GameObject ResetConfirmationScreen;

        [Header("Interaction Prompts")]
        public RectTransform operationsRoot;
        public ControllerAwarePrompt ResetActionPrompt;
        public ControllerAwarePrompt DeleteActionPrompt;
        public ControllerAwarePrompt NewGameActionPrompt;
        public ControllerAwarePrompt SelectActionPrompt;
        public ControllerAwarePrompt BackActionPrompt;
        public ControllerAwarePrompt DeleteConfirmationActionPrompt;
        public ControllerAwarePrompt DeleteBackActionPrompt;
        public ControllerAwarePrompt ResetConfirmationActionPrompt;
        public ControllerAwarePrompt ResetBackActionPrompt;
        public GameObject NavigationPrompt;

        [Header("New Save Game Thumbnail")]
        public Sprite NewSaveThumbnail;

        [Header("Placeholder Thumbnails")]
        public Sprite PlaceholderStoryThumbnail;
        public Sprite PlaceholderAvatarThumbnail;

        public float easeOvershoot = 0.1f; 

        /// <summary>
        /// Set by SaveSlotSelected and cleared by HideCards; while it is non-null, the operations
        /// group is shown under it every frame.
        /// </summary>
        UINavigationElementSaveSlotCard selectedCard = null;
        SaveSlotCardData selectedSaveSlot;
        StoryCardData selectedStory;
        List<GameObject> Cards;

        /// <summary>
        /// True while the fade-out tween runs, which lets StartSaveOperation cancel a pending stop.
        /// </summary>
        bool saveOperationStopping;

        /// <summary>
        /// Holds the dimmer fade currently running, so a later start or stop can kill it;
        /// completion callbacks reset it to null.
        /// </summary>
        Tween screenDimmerTween;

        bool difficultyWasChosen;

        protected override void OnStart()
        {
            base.OnStart();

            Canvas canvas = Menu.GetComponent<Canvas>();
            // Overrides whatever render mode the menu canvas was set up with.
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;

            // The operations group stays hidden until a card is selected.
            if (operationsRoot)
                operationsRoot.gameObject.SetActive(false);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            if (playerController)
            {
                // The navigation prompt shows only for non-keyboard input and is hidden when there
                // is no player controller.
                var inputMethod = DorvinoInput.GetCurrentDorvinoController(playerController);
                NavigationPrompt.gameObject.SetActive(inputMethod != SupportedController.Keyboard);
            }
            else
            {
                NavigationPrompt.gameObject.SetActive(false);
            }

            // Runs every frame so the operations group follows the selected card while it moves or
            // animates.
            PositionOperationsGroup();
        }

        /// <summary>
        /// Places the group at the card's x and at card y minus card height plus 100; for example,
        /// a card at y 0 with height 400 puts the group at y -300.
        /// </summary>
        private void PositionOperationsGroup()
        {
            if(selectedCard != null)
            {
                RectTransform selectedTransform = selectedCard.GetComponent<RectTransform>();
                Vector2 pos = operationsRoot.anchoredPosition;
                Vector2 selPos = selectedTransform.anchoredPosition;

                pos.x = selPos.x;
                pos.y = selectedTransform.anchoredPosition.y - selectedTransform.rect.height + 100;

                operationsRoot.anchoredPosition = pos;
                
                if (operationsRoot)
                    operationsRoot.gameObject.SetActive(true);

            }
            else if (operationsRoot)
                operationsRoot.gameObject.SetActive(false);
        }

        #region Events
        protected override void OnMenuAdded(DorvinoEventArgs eventArgs)
        {
            base.OnMenuAdded(eventArgs);

            // Subscriptions here are paired one for one with the removals in OnMenuClosing, so
            // reopening the menu does not register a handler twice.
            ChangePostEffects(PostProcType.Regular);
            UpdatePrompts(DeleteActionPrompt.gameObject, SelectActionPrompt.gameObject, BackActionPrompt.gameObject,
                ResetActionPrompt.gameObject, NewGameActionPrompt.gameObject, DeleteConfirmationActionPrompt.gameObject,
                DeleteBackActionPrompt.gameObject, ResetConfirmationActionPrompt.gameObject, ResetBackActionPrompt.gameObject);

            ResetActionPrompt.OnUserAction += OnResetSaveSlot;
            DeleteActionPrompt.OnUserAction += OnDeleteSaveSlot;
            SelectActionPrompt.OnUserAction += OnSelectSaveSlot;
            NewGameActionPrompt.OnUserAction += OnSelectSaveSlot;
            DeleteConfirmationActionPrompt.OnUserAction += OnDeleteConfirmation;
            DeleteBackActionPrompt.OnUserAction += OnDeleteBack;
            ResetConfirmationActionPrompt.OnUserAction += OnResetConfirmation;
            ResetBackActionPrompt.OnUserAction += OnResetBack;

            // Clears any flag or dimmer left over from an earlier opening before the listing is
            // rebuilt.
            ForceStopSaveOperation();
            PresentSaveSlotsOptions();
        }

        protected override void OnMenuClosing()
        {
            base.OnMenuClosing();

            RestorePostEffects();

            ResetActionPrompt.OnUserAction -= OnResetSaveSlot;
            DeleteActionPrompt.OnUserAction -= OnDeleteSaveSlot;
            SelectActionPrompt.OnUserAction -= OnSelectSaveSlot;
            NewGameActionPrompt.OnUserAction -= OnSelectSaveSlot;
            DeleteConfirmationActionPrompt.OnUserAction -= OnDeleteConfirmation;
            DeleteBackActionPrompt.OnUserAction -= OnDeleteBack;
            ResetConfirmationActionPrompt.OnUserAction -= OnResetConfirmation;
            ResetBackActionPrompt.OnUserAction -= OnResetBack;
        }

        protected override void OnUserPressedCancel()
        {
            // Keeps the menu open while a delete callback is still pending.
            if (saveOperationInProgress)
                return;
            base.OnUserPressedCancel();
        }

        #endregion

        private void PresentSaveSlotsOptions()
        {
            // Only the active slot's card is preselected; otherwise nothing has focus at first.
            GameObject activeGameCard = null;
            NavController.enabled = true;
            // Clearing first means calling this again, as after a delete, replaces the listing
            // instead of appending to it.
            ClearCardsData();

            MakeAChoiceIndicator.DOFade(1f, 0.3f);

            float distanceBetweenCards = 4 * SpaceBetweenCards;

            List<SaveSlotSummaryData> saveSlotsSummaries = DorvinoGame.MetaData.GameSaves.GetSaveSlotsSummaries();

            for (int i = 0; i < saveSlotsSummaries.Count; i++)
            {
                SaveSlotSummaryData slotSummary = saveSlotsSummaries[i];
                // A slot is active when its list position equals ActiveSaveSlotIndex, so card
                // order matches summary order.
                bool isActiveSlot = i == DorvinoGame.MetaData.GameSaves.ActiveSaveSlotIndex;
                GameObject newCard = CreateUISaveCard(i, slotSummary, isActiveSlot);
                Cards.Add(newCard);

                if (isActiveSlot)
                    activeGameCard = newCard;
            }

            if (saveSlotsSummaries.Count < MAX_SAVE_SLOTS)
            {
                // The empty card takes the next index; with 2 summaries it is index 2 and is
                // labelled as slot 3.
                int emptySlotIndex = saveSlotsSummaries.Count;
                GameObject newCard = CreateUISaveCard(emptySlotIndex, null, false);
                Cards.Add(newCard);
            }

            ShowCards();

            if (activeGameCard != null)
            {
                UINavigationElementSaveSlotCard firstElement = activeGameCard.GetComponent<UINavigationElementSaveSlotCard>();

                // Marks the card selected and moves the navigation cursor to it, so navigation
                // starts at the running game.
                firstElement.Selected();
                NavController.UpdateCurrentIndexWithElement(firstElement);
            }

        }

        /// <summary>
        /// Spawns the card under CardRoot and gives it references to this manager and the
        /// navigation controller. It is added to UIElements so navigation reaches it;
        /// ClearCardsData empties that list.
        /// </summary>
        private GameObject CreateUISaveCard(int slotIndex, SaveSlotSummaryData summary, bool isActiveSlot)
        {
            GameObject card = SaveSlotCard.Spawn(CardRoot.transform);
            UINavigationElementSaveSlotCard saveSlotCard = card.GetComponent<UINavigationElementSaveSlotCard>();
            saveSlotCard.SaveSlotsMenuManager = this;
            SaveSlotCardData slotData = CreateSlotData(slotIndex, summary, isActiveSlot);
            saveSlotCard.Setup(slotData);
            NavController.UIElements.Add(saveSlotCard);

            saveSlotCard.NavController = NavController;

            return card;
        }

        /// <summary>
        /// Builds display data for a slot; a null summary means an empty slot, which gets
        /// placeholder sprites and only the slot label.
        /// </summary>
        private SaveSlotCardData CreateSlotData(int slotIndex, SaveSlotSummaryData summary, bool isActiveSlot)
        {
            ContentLibrary contentLib = Globals.Instance.ContentLibrary;

            Sprite storySprite = null;
            Sprite avatarSprite = null;

            if(summary != null)
            {
                // Falls back to the "icon_none" icon when the chapter id is unknown, then to the
                // placeholder sprite if that is missing too.
                storySprite = contentLib.NarrativeIconSprites.GetById(summary.ChapterIconId);
                if(storySprite == null)
                {
                    storySprite = contentLib.NarrativeIconSprites.GetById("icon_none");
                }

                avatarSprite = contentLib.PersonalityLibrary.GetSprite(summary.PersonalityId);
            }

            // Sprite fallbacks
            if(storySprite == null)
                storySprite = PlaceholderStoryThumbnail;

            if (avatarSprite == null)
                avatarSprite = PlaceholderAvatarThumbnail;

            SaveSlotCardData data = new SaveSlotCardData
            {
                Index = slotIndex,
                UsedSaveSlot = summary != null,
                StoryThumbnail = storySprite,
                AvatarThumbnail = avatarSprite,
                SaveGameSlotText = LocalizedStrings.GetString("Ui.Save.SaveSlotIndex", false, 0) + " " + (slotIndex + 1),
                IsActiveGame = isActiveSlot
            };

            if (summary != null)
            {
                // The story name is kept only for difficulty values outside the three cases below;
                // each of those replaces it with a difficulty title.
                data.StoryText = LocalizedStrings.GetString(summary.StoryId + ".name", false, 0);
                
                switch (summary.difficultyMode)
                {
                    case DifficultyMode.Default:
                        data.StoryText = LocalizedStrings.GetString("UI.SelectDifficulty.NormalMode.title", false, 0);
                        break;
                    case DifficultyMode.StoryMode:
                        data.StoryText = LocalizedStrings.GetString("UI.SelectDifficulty.StoryMode.title", false, 0);
                        break;
                    case DifficultyMode.HardcoreMode:
                        data.StoryText = LocalizedStrings.GetString("UI.SelectDifficulty.HardcoreMode.title", false, 0);
                        break;
                    default:
                        break;
                }

                // Uses the current culture's short date pattern, so the date text changes with the
                // system locale.
                string shortDateFormat = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
                string lastPlayedDate = summary.GameTimeInfo.LastPlayedDate.ToString(shortDateFormat);
                data.LastPlayedText = string.Format(LocalizedStrings.GetString("Ui.Save.LastPlayed", false, 0), lastPlayedDate);

                TimeSpan totalGameTime = summary.GameTimeInfo.TotalGameTime;
                // For the running game, the stored total is replaced by the live play time, and
                // the last-played text becomes the now-playing text.
                if (isActiveSlot)
                {
                    totalGameTime = DorvinoGame.CurrentGame.GetPlayTime;
                    data.LastPlayedText = LocalizedStrings.GetString("Ui.Save.NowPlaying", false, 0);
                }

                // TotalHours is fractional, so 90 minutes passes 1.5 to the localized format
                // string.
                data.TimePlayedText = string.Format(LocalizedStrings.GetString("Ui.Save.TotalTimePlayed", false, 0), totalGameTime.TotalHours);
            }

            return data;
        }

        /// <summary>
        /// Replaces the slot cards with one card per available story; the delete prompt is hidden
        /// because it does not apply here.
        /// </summary>
        private void PresentTaleSelectionOptions()
        {
            NavController.enabled = true;
            DeleteActionPrompt.gameObject.SetActive(false);

            ClearCardsData();

            ChooseStoryIndicator.DOFade(1f, 0.3f);

            StoryData[] availableStories = DorvinoGame.Stories.AvailableStories;
            for (int i = 0; i < availableStories.Length; i++)
            {
                GameObject card = StoryCard.Spawn(CardRoot.transform);
                UINavigationElementStorySelectionCard storyCard = card.GetComponent<UINavigationElementStorySelectionCard>();
                storyCard.SaveSlotsMenuManager = this;

                {
                    StoryCardData data = new StoryCardData();
                    data.StoryIsAvailable = true;
                    data.StoryId = availableStories[i].Id;
                    data.StoryThumbnail = availableStories[i].StoryThumbnail;
                    data.StoryDescription = availableStories[i].GetDescription();
                    data.StoryTitle = availableStories[i].GetDisplayName();
                    storyCard.Setup(data);
                }

                NavController.UIElements.Add(storyCard);
                Cards.Add(card);
            }

            ShowCards();
        }

        /// <summary>
        /// Runs as the HideCards callback, after every card has scaled away.
        /// </summary>
        private void SaveSlotsHidden()
        {
            // A used slot is made active and loaded; an empty slot goes on to the story selection.
            if (selectedSaveSlot.UsedSaveSlot)
            {
                DorvinoGame.MetaData.GameSaves.SelectActiveGameSlot(selectedSaveSlot.Index);
                GoToLoadingRoutine();
            }
            else
            {
                PresentTaleSelectionOptions();
            }
        }

        private void StorySelectionHidden()
        {
            // Reads selectedStory, which StorySelected sets before starting the hide.
            CreateNewGame(selectedStory.StoryId);
        }

        private void CreateNewGame(string storyId)
        {
            // Initializes a save slot for the story, then loads it like any existing save.
            DorvinoGame.MetaData.GameSaves.InitSaveSlot(storyId);

            GoToLoadingRoutine();
        }

        /// <summary>
        /// Hides the boss health bar, closes this menu and removes the main menu both by event and
        /// from ScreenStack, all before the active save is loaded.
        /// </summary>
        private void GoToLoadingRoutine()
        {
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.HideBossHealthBar, null);
            CloseMenu();
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.RemoveMenu, new UIRequestedEventArgs()
            {
                MenuName = "main_menu"
            });
            ScreenManagementGlobals.ScreenStack.Remove(DorvinoScreenManagement.ScreenIds.GetScreen("main_menu"));

            DorvinoGame.Director.LoadActiveSaveGame();
        }

        #region User Interaction

        /// <summary>
        /// Prompts depend on the slot: an empty slot shows only new game, another used slot shows
        /// select and delete, and the active slot shows only reset.
        /// </summary>
        public void SaveSlotSelected(UINavigationElementSaveSlotCard saveSlotCard)
        {
            selectedCard = saveSlotCard;
            selectedSaveSlot = selectedCard.SaveSlotData;

            // Positions at once instead of waiting for the next update.
            PositionOperationsGroup();

            if (!selectedSaveSlot.UsedSaveSlot)
            {
                NewGameActionPrompt.gameObject.SetActive(true);
                SelectActionPrompt.gameObject.SetActive(false);
                DeleteActionPrompt.gameObject.SetActive(false);
                ResetActionPrompt.gameObject.SetActive(false);
            }
            else
            {
                NewGameActionPrompt.gameObject.SetActive(false);
                bool isActiveGame = selectedSaveSlot.IsActiveGame;
                SelectActionPrompt.gameObject.SetActive(isActiveGame == false);
                DeleteActionPrompt.gameObject.SetActive(isActiveGame == false);
                ResetActionPrompt.gameObject.SetActive(isActiveGame == true);
            }
        }

        public void SaveSlotTriggered(SaveSlotCardData data)
        {
            if (saveOperationInProgress)
                return;

            // Choosing the running game returns to it, saving the current game first when its save
            // is not enabled.
            if (data.IsActiveGame)
            {
                if(!DorvinoGame.MetaData.GameSaves.GetCurrentGameSaveEnabled())
                    DorvinoGame.MetaData.GameSaves.SaveCurrentGame(true);
                
                CloseMenu();
                return;
            }
        
            // Marks every card as chosen; in this state the list holds only the save cards added
            // by PresentSaveSlotsOptions, so each cast succeeds.
            foreach (UINavigationElementSaveSlotCard cardElement in NavController.UIElements)
            {
                cardElement.ChoiceMade = true;
            }

            MakeAChoiceIndicator.DOFade(0f, 0.3f);
            // SaveSlotsHidden runs only after the hide sequence ends, so selectedSaveSlot is read
            // then.
            HideCards(SaveSlotsHidden, data.Index);

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ResetCoinsDisplay, null);
        }

        /// <summary>
        /// Mirrors SaveSlotTriggered for story cards, ignoring input during a save operation.
        /// </summary>
        public void StorySelected(StoryCardData data)
        {
            if (saveOperationInProgress)
                return;

            selectedStory = data;

            foreach (UINavigationElementStorySelectionCard cardElement in NavController.UIElements)
            {
                cardElement.ChoiceMade = true;
            }

            ChooseStoryIndicator.DOFade(0f, 0.3f);
            HideCards(StorySelectionHidden);
        }

        #endregion 

        #region Animation

        private void ShowCards()
        {

        }

        /// <summary>
        /// Each card's running tweens are killed, then it scales to zero over a random 0.5 to 0.7
        /// seconds, delayed 0.1 seconds per index. All steps are inserted at time 0, so they
        /// overlap, and the appended callback waits for the longest one. With 5 cards, the last
        /// starts at 0.4 seconds and ends by 1.1 seconds.
        /// </summary>
        private void HideCards(TweenCallback callback, int excludedIndex = -1)
        {
            // Deselect
            selectedCard = null;

            Sequence hideSequence = DOTween.Sequence();
            for (int i = 0; i < Cards.Count; i++)
            {
                GameObject card = Cards[i];
                RectTransform cardRect = card.transform as RectTransform;
                cardRect.DOKill();

                Tween animStep = cardRect.DOScale(0f, UnityEngine.Random.Range(0.5f, 0.7f))
                   .SetEase(Ease.InBack)
                   .SetDelay(i * 0.1f);
                hideSequence.Insert(0f, animStep);
            }

            hideSequence.AppendCallback(callback);
        }

        /// <summary>
        /// Destroys every child of CardRoot, not only cards in Cards, and empties both tracking
        /// lists. The list is created on first use.
        /// </summary>
        private void ClearCardsData()
        {
            // Destroy previously spawned cards.
            foreach (Transform child in CardRoot.transform)
            {
                // Unity's Destroy takes effect at the end of the frame, so old children remain
                // until then.
                Destroy(child.gameObject);
            }

            if (Cards == null)
            {
                Cards = new List<GameObject>();
            }
            else
            {
                Cards.Clear();
            }
            NavController.UIElements.Clear();
        }

        #endregion

        #region ActionButtons

        /// <summary>
        /// Opens the reset confirmation and disables the action prompts, user closing and
        /// navigation until confirm or back restores them.
        /// </summary>
        public void OnResetSaveSlot(ControllerAwarePrompt sender)
        {
            ResetConfirmationScreen.SetActive(true);
            TryEnablePrompts(false);
            ScreenCanBeClosedByUser = false;
            NavController.enabled = false;
        }

        /// <summary>
        /// Same lock as reset, for the delete confirmation screen.
        /// </summary>
        public void OnDeleteSaveSlot(ControllerAwarePrompt sender)
        {
            DeleteConfirmationScreen.SetActive(true);
            TryEnablePrompts(false);
            ScreenCanBeClosedByUser = false;
            NavController.enabled = false;
        }
                
        public void OnNewTaleButton()
        {
            // The sender is ignored, so a null sender is accepted.
            OnSelectSaveSlot(null);
        }

        public void OnSelectSaveSlot(ControllerAwarePrompt sender)
        {
            if (saveOperationInProgress)
                return;

            // Unity's object check, so a destroyed card counts as none.
            if (selectedCard)
            {
                selectedCard.Trigger();
            }
        }

        #region Confirmation Callbacks

        public void OnDeleteConfirmation(ControllerAwarePrompt sender)
        {
            if (saveOperationInProgress)
                return;

            DeleteConfirmationScreen.SetActive(false);
            // The UI is unlocked before the delete starts; the save-operation flag then blocks
            // input instead.
            TryEnablePrompts(true);
            ScreenCanBeClosedByUser = true;
            NavController.enabled = true;

            if (selectedCard)
            {
                StartSaveOperation();
                // The callback rebuilds the listing and stops the save operation whatever the
                // success value is.
                DorvinoGame.MetaData.GameSaves.DeleteSaveFromSlot(selectedCard.SaveSlotData.Index, (bool success) =>
                {
                    PresentSaveSlotsOptions();
                    StopSaveOperation();
                });
            }
        }

        public void OnDeleteBack(ControllerAwarePrompt sender)
        {
            DeleteConfirmationScreen.SetActive(false);
            TryEnablePrompts(true);
            ScreenCanBeClosedByUser = true;
            NavController.enabled = true;
        }

        public void OnResetConfirmation(ControllerAwarePrompt sender)
        {
            if (saveOperationInProgress)
                return;

            ResetConfirmationScreen.SetActive(false);
            TryEnablePrompts(true);
            ScreenCanBeClosedByUser = true;
            NavController.enabled = true;

            // Resets the current game and reloads it through the same route as loading a save.
            DorvinoGame.MetaData.GameSaves.ResetCurrentGame();
            GoToLoadingRoutine();
        }

        public void OnResetBack(ControllerAwarePrompt sender)
        {
            ResetConfirmationScreen.SetActive(false);
            TryEnablePrompts(true);
            ScreenCanBeClosedByUser = true;
            NavController.enabled = true;
        }

        #endregion

        #endregion

        /// <summary>
        /// If no operation is running, alpha is zeroed and faded up. If one is stopping, the stop
        /// is cancelled, the fade-out is killed, and a fade-in starts from the current alpha. If
        /// one is already running and not stopping, nothing changes.
        /// </summary>
        private void StartSaveOperation()
        {
            if (!saveOperationInProgress)
            {
                Color c = ScreenDimmer.color;
                c.a = 0f;
                ScreenDimmer.color = c;
            }
            else if (saveOperationStopping)
            {
                saveOperationStopping = false;
                saveOperationInProgress = false;

                if (screenDimmerTween != null)
                    screenDimmerTween.Kill();
            }
            
            if (!saveOperationInProgress)
            {
                saveOperationInProgress = true;
                saveOperationStopping = false;
                ScreenDimmer.gameObject.SetActive(true);
                // Fades dimmer alpha to 0.5 over 0.25 seconds; SetUpdate(true) runs the tween
                // independently of Time.timeScale.
                screenDimmerTween = DOTween.To(() => ScreenDimmer.color.a,
                    (float alpha) =>
                    {
                        Color c = ScreenDimmer.color;
                        c.a = alpha;
                        ScreenDimmer.color = c;
                    },
                    0.5f,
                    0.25f)
                    .SetUpdate(true)
                    .OnComplete(() => { screenDimmerTween = null; });
            }
        }

        /// <summary>
        /// Does nothing when idle or already stopping. Otherwise it fades the dimmer to 0 over 0.25
        /// seconds and clears the flags only when the fade completes.
        /// </summary>
        private void StopSaveOperation()
        {
            if (!saveOperationInProgress)
                return;

            if (!saveOperationStopping)
            {
                saveOperationStopping = true;

                if (screenDimmerTween != null)
                    screenDimmerTween.Kill();

                screenDimmerTween = DOTween.To(() => ScreenDimmer.color.a,
                    (float alpha) =>
                    {
                        Color c = ScreenDimmer.color;
                        c.a = alpha;
                        ScreenDimmer.color = c;
                    },
                    0f,
                    0.25f)
                    .SetUpdate(true)
                    .OnComplete(() =>
                    {
                        screenDimmerTween = null;
                        ScreenDimmer.gameObject.SetActive(false);
                        saveOperationInProgress = false;
                        saveOperationStopping = false;
                    });
            }
        }

        /// <summary>
        /// Resets all save-operation state at once, with no fade, leaving the dimmer transparent
        /// and inactive.
        /// </summary>
        private void ForceStopSaveOperation()
        {
            saveOperationInProgress = false;
            saveOperationStopping = false;

            if (screenDimmerTween != null)
            {
                screenDimmerTween.Kill();
                screenDimmerTween = null;
            }

            Color c = ScreenDimmer.color;
            c.a = 0f;
            ScreenDimmer.color = c;
            ScreenDimmer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Toggles only the five main action prompts, so the confirmation screens' own prompts keep
        /// working while these are disabled.
        /// </summary>
        private void TryEnablePrompts(bool shouldEnable)
        {
            DeleteActionPrompt.enabled = shouldEnable;
            SelectActionPrompt.enabled = shouldEnable;
            BackActionPrompt.enabled = shouldEnable;
            ResetActionPrompt.enabled = shouldEnable;
            NewGameActionPrompt.enabled = shouldEnable;
        }
    }
}
