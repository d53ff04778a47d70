/*
 * Coordinates the game's high-level modes (system loading, menus, dialogue, cutscenes and
 * gameplay) by tracking a GameDirectorState and switching input maps, post-processing, the overlay
 * and the player controller together. Public entry points start coroutines that wait on the
 * overlay utilities' transition routines, then post persistent events through Globals so other
 * systems react. A map load sets a waiting flag that the NewPlayerSpawned event, polled each frame
 * in Update, clears; a spawn that arrives with no pending map load starts gameplay directly. A
 * title return is requested first and started later from Update; while it runs,
 * returningToTitleScreen makes most entry points return at once and most running coroutines stop
 * at their next check.
 */
using System;
using System.Collections;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.engine.UI.menus;
using dorvino.code.engine.ui.menus;
using dorvino.code.game.behaviours;
using dorvino.code.game.components;
using dorvino.code.game.enums;
using DorvinoScreenManagement;
using UnityEngine;
using Object = UnityEngine.Object;

namespace dorvino.code.game.utils
{
    public class DorvinoDirector : MonoBehaviour
    {
        /// <summary>
        /// Listener key passed to ProcessPersistentEvents on every poll in Update.
        /// </summary>
        private string UniqueName = "DorvinoDirector";

        /// <summary>
        /// Invoked only from LoadNextLevel, after State becomes System and before the loading
        /// transition starts; OnChapterEndIsSet lets callers check for a subscriber.
        /// </summary>
        public event ChapterEnd OnChapterEnd;
        
        /// <summary>
        /// Backing field for State. It is public, so code outside this class can change it without
        /// going through the private setter or the state checks in the menu and dialogue methods.
        /// </summary>
        public GameDirectorState _internalState = GameDirectorState.System;
        public GameDirectorState State
        {
            get
            {
                return _internalState;
            }
        
            private set {
                _internalState = value;
            }
        }

        /// <summary>
        /// Returns false when the overlay or its cutscene player is absent, so this can be read
        /// before Awake has cached the overlay.
        /// </summary>
        public bool IsVideoPlaying
        {
            get {
                if (raltenexManager == null) return false;
                if (raltenexManager.cutscenesPlayer == null) return false;
                
                return raltenexManager.cutscenesPlayer.videoIsPlaying;
            }
        }
    
        private RaltenexOverlayUtilities raltenexManager;
        private StoryManager storyManager;
        private RaltenexDialogueManager raltenexDialogue;
        private CharmSelectionManager charmSelectionManager;

        /// <summary>
        /// Set by ExecuteMapTransition and cleared by OnNewPlayerSpawned; it separates a spawn
        /// caused by a map load from any other spawn.
        /// </summary>
        private bool waitingForPlayerSpawned;
        /// <summary>
        /// Cached in Awake so Update reuses one delegate instead of converting the method group
        /// again on every frame.
        /// </summary>
        private DorvinoBusSystem.FrameEventCallback OnNewPlayerSpawned_cb;
        /// <summary>
        /// Always caches the new player's controller and freezes it. During a map load only the
        /// flag is cleared, leaving the next step to the coroutine that started the load; any other
        /// spawn starts gameplay here.
        /// </summary>
        private void OnNewPlayerSpawned(DorvinoEventArgs eventArgs)
        {
            PlayerRefEventArgs argsBiome = eventArgs as PlayerRefEventArgs;
            playerController = argsBiome!.Player.GetComponent<PlayerController>();
        
            SetPlayerControllerEnabled(false);

            if (waitingForPlayerSpawned)
            {
                waitingForPlayerSpawned = false;
            }
            else
            {
                StartGameplay();
            }
        }
    
    
        private PlayerController playerController;
        private bool savedPlayerControllerState;

        /// <summary>
        /// Caches the overlay, dialogue and charm components from this object and its children.
        /// raltenexDialogue must be present, because its end event is subscribed without a null
        /// check.
        /// </summary>
        public void Awake()
        {
            OnNewPlayerSpawned_cb = OnNewPlayerSpawned;

            waitingForPlayerSpawned = false;
        
            raltenexManager = GetComponentInChildren<RaltenexOverlayUtilities>();
            raltenexDialogue = GetComponentInChildren<RaltenexDialogueManager>();
            raltenexDialogue.OnDialogueEnded += RaltenexDialogue_OnDialogueEnded;
            storyManager = GetComponent<StoryManager>();
            charmSelectionManager = GetComponentInChildren<CharmSelectionManager>();
            
            State = GameDirectorState.System;
        }
    
        public void Update()
        {
            if (Globals.Instance)
            {
                // Delivers any pending NewPlayerSpawned event to the cached callback; skipped
                // while Globals has no instance.
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.NewPlayerSpawned, UniqueName, OnNewPlayerSpawned_cb);
            }

            // A title request waits here until the overlay reports that it can move to the title.
            // The flag is cleared before the coroutine starts, so one request starts one
            // GoToTitleCoroutine.
            if (requestReturnToTitleScreen && (raltenexManager.RaltenexOverlayCanTransitionToTitle()))
            {
                requestReturnToTitleScreen = false;
                
                StartCoroutine(GoToTitleCoroutine());
            }
        }
    
        /// <summary>
        /// The flag is set before the scene load is pushed, so a spawn during that load counts as
        /// part of the transition. The coroutine then suspends until OnNewPlayerSpawned clears it.
        /// </summary>
        public IEnumerator ExecuteMapTransition()
        {
            waitingForPlayerSpawned = true;

            var data = DorvinoGame.CurrentGame.MapTransition;
            
            ScreenManagementGlobals.ScreenStack.AddSceneWithLoadingScreen(ScreenIds.GetScreen(data.CurrentScene));

            yield return new WaitUntil(() => !waitingForPlayerSpawned);
        }

        public void DoCharmSelection(RaltenexDialogueData dialogueData, RaltenexDialogueCallback callback)
        {
            if (returningToTitleScreen) {
                return;
            }
            charmSelectionManager.PresentCharmOptions(dialogueData, playerController, callback);
        }
    
        /// <summary>
        /// Hides the in-game UI, switches post-processing and the input map, and freezes the
        /// player, but leaves State unchanged.
        /// </summary>
        public void EnterMenuMode(PostProcType postProc, string targetMap = "UI Map")
        {
            if (returningToTitleScreen) {
                return;
            }
            
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.HideZaldezoUI, null);
            
            Globals.Instance.PostProcEffects.TransitionTo(postProc);
            playerController.PushRewiredMap(targetMap);
            SetPlayerControllerEnabled(false);
        }
    
        public void DoMenuFromDialogue(PlayerController controller, string menuId, DorvinoEventArgs args)
        {
            // A dialogue menu is accepted only while in Dialogue. From any other state the request
            // is dropped, not queued.
            if (State != GameDirectorState.Dialogue || returningToTitleScreen) {
                return;
            }
        
            State = GameDirectorState.Menus;
        
            DorvinoEventsHelper.PostAddMenuEvent(controller, menuId, args, false);
        }
    
        public void DoMenuFromGameplay(PlayerController controller, string menuId)
        {
            // A gameplay menu is accepted only while in Gameplay; otherwise the request is
            // dropped.
            if (State != GameDirectorState.Gameplay || returningToTitleScreen) {
                return;
            }
        
            State = GameDirectorState.Menus;
        
            DorvinoEventsHelper.PostAddMenuEvent(controller, menuId, null, false);
        }

        public void DoGameplayDialogue(StartConversastionEventArgs conversationData)
        {
            if (returningToTitleScreen) {
                return;
            }
            StartCoroutine(GameplayDialogueCoroutine(conversationData));
        }

        /// <summary>
        /// Unlike the menu requests, this waits instead of dropping: it polls each frame until
        /// State becomes Gameplay, then claims Dialogue and posts the conversation event. A title
        /// return during the wait ends it without starting the conversation.
        /// </summary>
        private IEnumerator GameplayDialogueCoroutine(StartConversastionEventArgs conversationData)
        {
            while (State != GameDirectorState.Gameplay)
            {
                if (returningToTitleScreen) {
                    yield break;
                }
                yield return null;
            }

            State = GameDirectorState.Dialogue;
            
            
            SetPlayerControllerEnabled(false);
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StartDialogueConversation, conversationData);
        }
    
        public void DoRaltenexDialogue(RaltenexDialogueData dialogueData, RaltenexDialogueCallback callback = null,
            object callbackTagData = null)
        {
            if (returningToTitleScreen) {
                return;
            }
            // Enters Dialogue from any state, closes open menus without their usual transitions
            // and freezes the player before the overlay transition begins.
            State = GameDirectorState.Dialogue;

            if (Globals.Instance) {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.SilentlyCloseAllMenus, null);
            }
        
            SetPlayerControllerEnabled(false);
        
            StartCoroutine(RaltenexDialogueCoroutine(dialogueData, callback, callbackTagData));
        }
    
        /// <summary>
        /// Written by RaltenexDialogue_OnDialogueEnded and read once the wait below ends; it holds
        /// the most recent dialogue's results.
        /// </summary>
        private RaltenexDialogueResults dialogueResults;
        private bool waitingForDialogueEnd = false;
        IEnumerator RaltenexDialogueCoroutine(RaltenexDialogueData dialogueData, RaltenexDialogueCallback callback, object callbackTagData = null)
        { 
            // Waits for the overlay to reach its dialogue state. The title check after it catches
            // a return requested during that transition.
            yield return StartCoroutine(raltenexManager.GoToDialogueRoutine(true));
        
            if (returningToTitleScreen) {
                yield break;
            }
        
            waitingForDialogueEnd = true;
            
            raltenexDialogue.StartRaltenexDialogue(dialogueData, playerController);
        
            // The flag is cleared by RaltenexDialogue_OnDialogueEnded, which also stores the results
            // the callback receives.
            yield return new WaitUntil(() => !waitingForDialogueEnd);

            // Adds a fixed 0.3 second delay between the end event and the callback or the return
            // to gameplay.
            yield return new WaitForSeconds(0.3f);

            
            if (returningToTitleScreen) {
                yield break;
            }
            
            // With a callback, the caller decides what follows, including any return to gameplay.
            // With none, gameplay restarts with the player controller enabled.
            if (callback != null)
            {
                callback(dialogueResults, callbackTagData);
            }
            else
            {
                StartGameplay();
            }
        }
    
        /// <summary>
        /// Subscribed in Awake. The callback tag passed here is ignored; the tag given to
        /// DoRaltenexDialogue is used instead.
        /// </summary>
        private void RaltenexDialogue_OnDialogueEnded(RaltenexDialogueResults dialogueResults, object callbackTag = null)
        {
            this.dialogueResults = dialogueResults;
            waitingForDialogueEnd = false;
        }

        public void DoLoopingDemo(RaltenexCutsceneCallback callback = null)
        {
            if (returningToTitleScreen) {
                return;
            }
            StartCoroutine(LoopingDemoRoutine(callback));
        }

        IEnumerator LoopingDemoRoutine(RaltenexCutsceneCallback callback = null)
        {
            // Music is paused for the demo video and resumed once the video routine returns,
            // before the optional callback runs.
            Globals.Instance.Soundtrack.PauseMusic();
            
            yield return StartCoroutine(raltenexManager.PlayDemoVideo(playerController));
            
            Globals.Instance.Soundtrack.ResumeMusic();
            
            if (callback != null)
            {
                callback();
            }
        }

        public void DoDialogueCutscene(string videoId, RaltenexEndCutsceneOptions options)
        {
            if (returningToTitleScreen) {
                return;
            }

            // GoToCutscene is posted at once, but the coroutine takes over only after any menu
            // state has ended.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.GoToCutscene, null);
            StartCoroutine(DialogueCutsceneCoroutine(videoId, options));
        }
    
        private IEnumerator DialogueCutsceneCoroutine(string videoId, RaltenexEndCutsceneOptions options)
        {
            // Only Menus is waited out. From Dialogue or Gameplay the cutscene setup runs in the
            // same frame.
            while (State == GameDirectorState.Menus)
            {
                if (returningToTitleScreen) {
                    yield break;
                }
                yield return null;
            }

            State = GameDirectorState.Cutscenes;
            SetPlayerControllerEnabled(false);
            playerController.PushRewiredMap("Cutscene Map");
         
            Globals.Instance.Soundtrack.PauseMusic();

            yield return StartCoroutine(raltenexManager.GoToMenuRoutine());
            
            if (returningToTitleScreen) {
                yield break;
            }
            
            yield return StartCoroutine(raltenexManager.PlayCutsceneRoutine(videoId, options.routineDuringFadeout, playerController));
            
            if (returningToTitleScreen) {
                yield break;
            }
            
            yield return StartCoroutine(raltenexManager.GoToState(options.nextOverlayState));
            
            if (returningToTitleScreen) {
                yield break;
            }
            
            Globals.Instance.Soundtrack.ResumeMusic();
            
            // State takes the value supplied in options. For example, nextState Gameplay lets
            // DoGameplay restore UI, input and the player, while nextState Dialogue only pushes
            // the dialogue input map.
            State = options.nextState;

            // callbackOnEnd runs after State is set but before the checks below, so a callback
            // that changes State also changes which branch runs.
            if (options.callbackOnEnd!=null)
            {
                options.callbackOnEnd();
            }

            if (State == GameDirectorState.Gameplay)
            {
                DoGameplay();
            }

            if (State == GameDirectorState.Dialogue)
            {
                SetDialogueInput();
            }
        }

        public bool OnChapterEndIsSet()
        {
            return OnChapterEnd != null;
        }

        /// <summary>
        /// Disabling also halts current movement through MovementData when that component exists. A
        /// missing controller makes this a no-op.
        /// </summary>
        private void SetPlayerControllerEnabled(bool enabled)
        {
            if (playerController)
            {
                playerController.enabled = enabled;

                if (!enabled)
                {
                    MovementData movementData = playerController.GetComponent<MovementData>();
                    if (movementData)
                    {
                        movementData.StopMovement();
                    }
                }
            }
        }

        /// <summary>
        /// Shared by first launch, save reload and data reset. It sets System and runs the
        /// fresh-game sequence, which ends on the main menu.
        /// </summary>
        public void LoadGameStateAtGameStart()
        {
            if (returningToTitleScreen) {
                return;
            }
            State = GameDirectorState.System;
            StartCoroutine(LoadFreshGameRoutine());
        }

        /// <summary>
        /// Order matters: the save slot has to be loaded before the map transition reads
        /// DorvinoGame.CurrentGame.MapTransition for the scene to load.
        /// </summary>
        private IEnumerator LoadFreshGameRoutine()
        {
            yield return StartCoroutine(raltenexManager.GoToLoadingRoutine());
            
            storyManager.LoadFromSaveSlot();
        
            yield return StartCoroutine(ExecuteMapTransition());
            // The map transition above swallowed the spawn, so gameplay is not started; the first
            // main menu opens instead, with isFirstMenu set.
            yield return StartCoroutine(GoToMainMenuRoutine(true));
        }

        public void GoToMainMenu()
        {
            if (returningToTitleScreen) {
                return;
            }
            State = GameDirectorState.Menus;
            StartCoroutine(GoToMainMenuRoutine());
        }

        /// <summary>
        /// Sets Menus itself because LoadFreshGameRoutine calls it directly, without GoToMainMenu.
        /// The menu event is posted only after the overlay reaches its menu state.
        /// </summary>
        private IEnumerator GoToMainMenuRoutine(bool isFirstMenu = false)
        {
            State = GameDirectorState.Menus;
            yield return StartCoroutine(raltenexManager.GoToMenuRoutine());
            DorvinoEventsHelper.PostAddMenuEvent(playerController, "main_menu", null, isFirstMenu);
        }

        public void MenuStartGame()
        {
            if (returningToTitleScreen) {
                return;
            }
            
            // Only asks the story manager to prepare the start; State is not changed here.
            storyManager.PrepareGameplayStart();
        }
    
        public void LoadActiveSaveGame()
        {
            if (returningToTitleScreen) {
                return;
            }
            State = GameDirectorState.System;
            StartCoroutine(LoadActiveSaveGameRoutine());
        }

        private IEnumerator LoadActiveSaveGameRoutine()
        {
            print("LOADING ACTIVE GAME DATA");
            
            yield return StartCoroutine(raltenexManager.GoToLoadingRoutine());
        
            // Reloads all user data through DorvinoGame, then reruns the fresh-game sequence.
            yield return StartCoroutine(DorvinoGame.LoadUserDataCoroutine());
            LoadGameStateAtGameStart();
        }
    
        public void MenuResetData()
        {
            if (returningToTitleScreen) {
                return;
            }

            StartCoroutine(ResetAndReloadGameRoutine());
        }
        
        /// <summary>
        /// Set by ReturnToTitleScreen and consumed in Update. It differs from
        /// returningToTitleScreen, which is true only while GoToTitleCoroutine runs.
        /// </summary>
        private bool requestReturnToTitleScreen;
        public void ReturnToTitleScreen()
        {
            requestReturnToTitleScreen = true;
        }
        
        private bool returningToTitleScreen;
        private IEnumerator GoToTitleCoroutine() {
            // Set first, so every guarded entry point and coroutine backs off for the whole
            // return.
            returningToTitleScreen = true;
            
            // Stops Dialogue System conversations repeatedly until none is active, then resets the
            // dialogue UI and stops any playing video.
            while (PixelCrushers.DialogueSystem.DialogueManager.isConversationActive)
            {
                PixelCrushers.DialogueSystem.DialogueManager.StopConversation();
            }
            
            DorvinoDialogueUIDSU.ResetDialogueUI();
            if(raltenexManager.cutscenesPlayer.videoIsPlaying) {
                raltenexManager.cutscenesPlayer.StopVideo();
            }
            
            // The loading and title overlay transitions run only when the overlay is not already
            // at the title. The title screen routine is started without waiting for it.
            bool changeState = raltenexManager.RaltenexOverlayCurrentState != RaltenexOverlayState.RaltenexOverlatStateTitle;

            if (changeState) {
                yield return StartCoroutine(raltenexManager.GoToLoadingRoutine());
            }

            StartCoroutine(TitleScreenManager.ReturnToTitleScreen());
            
            if (changeState) {
                yield return StartCoroutine(raltenexManager.GoToTitleRoutine());  
            }
            
            returningToTitleScreen = false;
        }
        
        private IEnumerator ResetAndReloadGameRoutine()
        {
            print("RESETTING DATA");
            bool resetComplete = false;
            
            yield return StartCoroutine(raltenexManager.GoToLoadingRoutine());
            
            // ResetGameData reports completion through a callback, so this routine polls a
            // captured local each frame before reloading.
            DorvinoGame.ResetGameData(() => {
                resetComplete = true;
                print("RESET COMPLETE!");
            });

            while (!resetComplete)
            {
                yield return null;
            }
            
            LoadGameStateAtGameStart();
        }
    

        public void RestartChapter()
        {
            if (returningToTitleScreen) {
                return;
            }
            
            // Hides the boss bar and weather, then reloads the chapter from the save slot.
            // Gameplay is prepared after the map load has completed.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.HideBossHealthBar, null);
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StopWeatherEffect, null);
            StartCoroutine(RestartChapterCoroutine());
        }
        
        private IEnumerator RestartChapterCoroutine()
        {
            yield return StartCoroutine(raltenexManager.GoToLoadingRoutine());
    
            storyManager.LoadFromSaveSlot();
        
            yield return StartCoroutine(ExecuteMapTransition());
            storyManager.PrepareGameplayStart();
        }

        public void LoadNextLevel()
        {
            if (returningToTitleScreen) {
                return;
            }
            State = GameDirectorState.System;
        
            if (Globals.Instance)
            {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.HideZaldezoUI, null);
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StopWeatherEffect, null);
            }

            // Subscribers run synchronously after State becomes System and the UI and weather are
            // hidden, before any loading starts.
            if (OnChapterEnd != null)
            {
                OnChapterEnd();
            }
        
            StartCoroutine(LoadGameCoroutine());
        }
        
        IEnumerator LoadGameCoroutine()
        {
            yield return StartCoroutine(raltenexManager.GoToLoadingRoutine());
        
            Camera mainCamera = Globals.Instance.InGameCamera;
            var camera2DFollow = mainCamera.GetComponent<global::Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>();
            if (camera2DFollow)
            {
                // Removes every follow target from the 2D camera, with zero duration, before the
                // next map is loaded.
                camera2DFollow.RemoveAllCameraTargets(0.0f);
            }
        
            yield return StartCoroutine(ExecuteMapTransition());
            storyManager.PrepareGameplayStart();
        }


        /// <summary>
        /// By default the player controller is enabled. Passing false still sets Gameplay but
        /// leaves the controller frozen.
        /// </summary>
        public void StartGameplay(bool enablePlayerController = true)
        {
            if (returningToTitleScreen) {
                return;
            }
            StartCoroutine(StartGameplayCoroutine(enablePlayerController));
        }

        private IEnumerator StartGameplayCoroutine(bool enablePlayerController)
        {
            // DoGameplay runs before GameplayStart is posted and before the overlay moves to its
            // game state.
            DoGameplay(enablePlayerController);
            
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.GameplayStart, null);
            
            yield return StartCoroutine(raltenexManager.GoToGameRoutine());
        }

        /// <summary>
        /// Shows the gameplay UI, clears post-processing and pushes the gameplay input map. State
        /// becomes Gameplay last, after the controller's enabled flag is set.
        /// </summary>
        public void DoGameplay(bool enablePlayerController = true)
        {
            if (returningToTitleScreen) {
                return;
            }
            
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShowZaldezoUI, new UIRequestedEventArgs() { PlayerController = playerController });
            Globals.Instance.PostProcEffects.TransitionTo(PostProcType.None);
            
            if (playerController)
            {
                playerController.PushRewiredMap("Zaldezo Map");
            }
            
            
            SetPlayerControllerEnabled(enablePlayerController);
            State = GameDirectorState.Gameplay;
        }
    
        /// <summary>
        /// Only pushes the dialogue input map; State is left unchanged, unlike SetGameplayInput,
        /// which also sets Gameplay.
        /// </summary>
        public void SetDialogueInput()
        {
            if (playerController)
            {
                playerController.PushRewiredMap("Dialogue Map");
            }
        }
    
        public void SetGameplayInput()
        {
            if (playerController)
            {
                playerController.PushRewiredMap("Zaldezo Map");
            }

            State = GameDirectorState.Gameplay;
        }

        public bool IsDuringLoading()
        {
            return raltenexManager.RaltenexOverlayCurrentState == RaltenexOverlayState.RaltenexOverlayStateLoading;
        }
    }
}
