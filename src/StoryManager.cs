/*
 * Drives the story flow of a run: it picks the story from the save, chooses which chapter or hub
 * scene to load, handles chapter ends, and turns a player death into a set of revive choices and
 * their outcomes. Chapter-end and player-death events come from the persistent event bus, which
 * Update polls. Both lead into Raltenex dialogues on DorvinoGame.Director, and the dialogue
 * callbacks carry the flow on through chapter selection, mod selection, the death choice and perk
 * selection. Moving into a new chapter goes through HandleStartOfNewChapter, which updates the
 * narrative's active chapter and saves before the next level is set up and loaded. The
 * playerEntity field is shared state: OnPlayerDeath sets it before the death dialogue so that
 * RaltenexDialogue_OnDeathSelected acts on the same entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.buffs.passives;
using dorvino.code.game.combat;
using dorvino.code.game.map_generation;
using dorvino.code.game.scriptable_objects.narrative;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.user_data;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;
using dorvino.code.game;
using Random = UnityEngine.Random;

public class StoryManager : MonoBehaviour
{
    /// <summary>
    /// Subscriber key passed with each ProcessPersistentEvents call, identifying this manager to
    /// the event bus.
    /// </summary>
    private const string UniqueName = "StoryManager";
    /// <summary>
    /// Story in play, set by LoadFromSaveSlot and read by the chapter and quest lookups below.
    /// </summary>
    public StoryData CurrentStory;
    /// <summary>
    /// Stories that LoadFromSaveSlot matches by Id against the saved story id; entry 0 is the
    /// fallback when none match.
    /// </summary>
    public StoryData[] AvailableStories;

    /// <summary>
    /// Player entity cached by OnPlayerDeath and RaltenexDialogue_OnCharmSelection; the death
    /// choice handler reads it after the dialogue closes.
    /// </summary>
    private Entity playerEntity;
    /// <summary>
    /// Delegates built once in Awake, so Update passes the same instances each frame instead of
    /// converting the method group anew.
    /// </summary>
    private DorvinoBusSystem.FrameEventCallback OnChapterTransition_cb;
    private DorvinoBusSystem.FrameEventCallback OnPlayerDeath_cb;

    private void Awake()
    {
        OnChapterTransition_cb = OnChapterTransition;
        OnPlayerDeath_cb = OnPlayerDeath;
    }

    private void Update()
    {
        if (Globals.Instance)
        {
            // Polled every frame, so the chapter transition and death handlers run from inside
            // Update.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ChapterTransition, UniqueName, OnChapterTransition_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.PlayerDied, UniqueName, OnPlayerDeath_cb);
        }
    }

    /// <summary>
    /// Builds up to three death choices from the shared options list, in ascending Priority order.
    /// Crossroads and pay-a-cost options are left out in hardcore mode. Pay-a-cost also needs
    /// something that can be lost, magic-item options need the item in the inventory, and
    /// world-flag options need the flag in the required state. Example: priorities 1 to 5 where 2
    /// fails its check yields the options with priorities 1, 3 and 4.
    /// </summary>
    private List<DeathOptionSubtypeData> GetDeathOptions(Entity entity)
    {
        List<DeathOptionSubtypeData> newChoices = new List<DeathOptionSubtypeData>();
        // Sorts the shared list in place, so the new order stays in
        // Globals.Instance.DeathOptionsData for any later reader.
        Globals.Instance.DeathOptionsData.ChoicesOnDeath.Sort((x, y) => x.Priority.CompareTo(y.Priority));
        bool isInHardcoreMode = DorvinoGame.CurrentDifficulty == DifficultyMode.HardcoreMode;

        foreach (DeathOptionSubtypeData choice in Globals.Instance.DeathOptionsData.ChoicesOnDeath)
        {
            // Checked before each candidate, which caps the result at three; a choice has one
            // subtype, so it can add itself at most once.
            if (newChoices.Count == 3)
            {
                break;
            }

            if (choice.DeathOptionSubtype == DeathOptionSubtype.CrossroadDeathOption && !isInHardcoreMode)
            {
                newChoices.Add(choice);
            }

            if (choice.DeathOptionSubtype == DeathOptionSubtype.PayACostOption && !isInHardcoreMode)
            {
                // The cost is payable if a breakable hammer or tool is equipped, or if any magic
                // item is equipped; these are the things DoCostPenalty takes away.
                Inventory inventory = DorvinoGame.CurrentGame.Player.Inventory;

                bool playerCanPayCost = false;
                if (inventory.EquippedHammer != null && inventory.EquippedHammer.Data != null && inventory.EquippedHammer.Data.CanBreak())
                {
                    playerCanPayCost = true;
                }

                if (inventory.EquippedTool != null && inventory.EquippedTool.Data != null && inventory.EquippedTool.Data.CanBreak())
                {
                    playerCanPayCost = true;
                }

                if (!string.IsNullOrEmpty(inventory.EquippedMagicItem))
                {
                    playerCanPayCost = true;
                }

                if (playerCanPayCost)
                {
                    newChoices.Add(choice);
                }
            }

            // Still allowed in hardcore mode; only the item count matters.
            if (choice.DeathOptionSubtype == DeathOptionSubtype.MagicItemOption && DorvinoGame.CurrentGame.Player.Inventory.GetItemCount(choice.MagicItemID) > 0)
            {
                newChoices.Add(choice);
            }

            if (choice.DeathOptionSubtype == DeathOptionSubtype.WorldFlagOption && DorvinoGame.CurrentGame.WorldFlags.FlagHasState(choice.FlagID, choice.FlagRequiredValue))
            {
                newChoices.Add(choice);
            }
        }

        // In hardcore mode with nothing eligible, a single final-death option is built so the
        // dialogue has a choice. Outside hardcore mode the list can come back empty.
        if (isInHardcoreMode && newChoices.Count == 0)
        {
            newChoices.Add(new DeathOptionSubtypeData
            {
                DeathOptionSubtype = DeathOptionSubtype.FinalDeathOption,
                DeathOptionTextsKey = "DeathOption.FinalDeath"
            });
        }

        return newChoices;
    }

    public void LoadFromSaveSlot()
    {
        string storyId = DorvinoGame.CurrentGame.Narrative.CurrentStoryId;
        // There is no break: if several stories share the id, the last one wins.
        foreach (StoryData data in AvailableStories)
        {
            if (data.Id == storyId)
            {
                CurrentStory = data;
            }
        }

        // Only reached when no id matched and CurrentStory held no earlier value, such as one set
        // in the Inspector.
        if (CurrentStory == null)
        {
            CurrentStory = AvailableStories[0];
        }

        // A fresh main quest is set up only when the save has nothing to resume, so existing
        // progress is not overwritten.
        if (!DorvinoGame.CurrentGame.Narrative.ResumeDataAvailable())
        {
            DorvinoGame.CurrentGame.Narrative.InitMainStory(CurrentStory.MainQuest.Id, CurrentStory.MainQuest.GetInitialChapterId(), CurrentStory.MainQuest.GetIconId());
        }

        ChapterDefinition activeChapter = GetCurrentChapter();

        if (activeChapter == null)
        {
            //Fail-safe. Should only happen if there is a dev mistake in the database.
            //For example, a flag in the chapter dependency is wrong.
            QuestState mainQuest = DorvinoGame.CurrentGame.Narrative.MainQuestState;
            // Recovers by pointing the narrative at the main quest's "village" chapter and saving
            // that through MoveToChapter.
            activeChapter = CurrentStory.GetChapter(mainQuest.QuestId, "village");
            MoveToChapter(activeChapter);
        }

        // Static-scene chapters set up their own level directly; any other chapter resumes from
        // the crossroads camp hub.
        if (activeChapter.IsStaticScene)
        {
            DorvinoGame.CurrentGame.MapTransition.SetupAsNewLevel(activeChapter, null, true);
        }
        else
        {
            DorvinoGame.CurrentGame.MapTransition.SetupAsNewScene("crossroads_camp", "LevelStart");
        }
    }

    private bool IsCurrentSceneCrossroads()
    {
        return DorvinoGame.CurrentGame.MapTransition.CurrentScene == "crossroads_camp";
    }

    /// <summary>
    /// Marks game as started and executes ether crossrodas logic, or load chapter logic.
    /// </summary>
    public void PrepareGameplayStart()
    {
        DorvinoGame.CurrentGame.WasEverStarted = true;
        // Branches on the scene name given to SetupAsNewScene earlier, for example by
        // LoadFromSaveSlot or GoToCrossroads.
        if (IsCurrentSceneCrossroads())
        {
            StartCrossroads();
        }
        else
        {
            StartLoadedChapter(GetCurrentChapter());
        }
    }

    /// <summary>
    /// Ends the active chapter and shows its end conversation if it has one. endAction travels
    /// through the dialogue as the callback tag and HandleChapterEnd acts on it afterwards. With no
    /// active chapter nothing happens, and endChapter false leaves the narrative's chapter state
    /// untouched.
    /// </summary>
    public void DoChapterEnd(bool endChapter, ChapterEndOptions endAction)
    {
        ChapterDefinition activeChapter = GetCurrentChapter();

        if (!activeChapter)
        {
            return;
        }

        if (endChapter)
        {
            DorvinoGame.CurrentGame.Narrative.ActiveChapterEnd();
        }

        if (activeChapter && activeChapter.HasRaltenexEndConversation)
        {
            DorvinoGame.Director.DoRaltenexDialogue(RaltenexDialogueData.FromConversation(activeChapter.ChapterEndConversation), RaltenexDialogue_AfterChapterEndDialogue, endAction);
        }
        else
        {
            HandleChapterEnd(endAction);
        }
    }

    /// <summary>
    /// Bus-driven counterpart of DoChapterEnd: it does not mark the chapter as ended, and it shows
    /// the end conversation only when the event asks for it.
    /// </summary>
    private void OnChapterTransition(DorvinoEventArgs args)
    {
        ChapterTransitionEventArgs transitionArgs = args as ChapterTransitionEventArgs;
        ChapterDefinition activeChapter = GetCurrentChapter();

        if (transitionArgs.ShowEndConversation && activeChapter && activeChapter.HasRaltenexEndConversation)
        {
            DorvinoGame.Director.DoRaltenexDialogue(RaltenexDialogueData.FromConversation(activeChapter.ChapterEndConversation), RaltenexDialogue_AfterChapterEndDialogue, transitionArgs.NextAction);
        }
        else
        {
            HandleChapterEnd(transitionArgs.NextAction);
        }
    }

    private void RaltenexDialogue_AfterChapterEndDialogue(RaltenexDialogueResults results, object callbackTag)
    {
        // GoToCrossroads is the default when the dialogue hands back no tag.
        ChapterEndOptions action = ChapterEndOptions.GoToCrossroads;
        if (callbackTag != null)
        {
            // Unboxes the ChapterEndOptions value that DoChapterEnd or OnChapterTransition passed
            // as the tag.
            action = (ChapterEndOptions) callbackTag;
        }

        HandleChapterEnd(action);
    }

    /// <summary>
    /// Maps each end option to its destination; a value not listed here does nothing.
    /// </summary>
    public void HandleChapterEnd(ChapterEndOptions action)
    {
        switch (action)
        {
            case ChapterEndOptions.ShowChapterSelection:
                GoToChapterSelection();
                break;

            case ChapterEndOptions.GoToCrossroads:
                GoToCrossroads();
                break;

            case ChapterEndOptions.AutoAdvance:
                AdvanceMainChapter();
                break;

            case ChapterEndOptions.GoToVillage:
                GoToVillage();
                break;
            
            case ChapterEndOptions.GoToLeshyVillage:
                GoToLeshyVillage();
                break;
        }
    }

    public void HandleChapterEnd(string questId, string chapterId)
    {
        GoToChapter(questId, chapterId);
    }

    /// <summary>
    /// Appends to destinationList each non-null candidate whose quest flags and world flags pass
    /// for questId, keeping the candidate order. For a challenge quest where none pass, it adds one
    /// random candidate instead, ignoring its flags, but only while the rampage quest flag reads
    /// exactly "true". A null list on either side makes the call do nothing.
    /// </summary>
    private void EvaluateAndAddChapters(string questId, List<ChapterDefinition> candidateChapters, List<ChapterDefinition> destinationList, bool isChallenge = false)
    {
        if (candidateChapters == null)
        {
            return;
        }

        if (destinationList == null)
        {
            return;
        }

        int countOfApprovedChapters = 0;
        foreach (ChapterDefinition chapter in candidateChapters)
        {
            if (chapter == null)
            {
                Debug.LogError("null chapter was found for questId: " + questId);
                continue;
            }

            if (!DorvinoGame.CurrentGame.Narrative.ValidateQuestFlagsList(questId, chapter.RequiredFlags, chapter.ForbiddenFlags))
            {
                continue;
            }

            if (!DorvinoGame.CurrentGame.WorldFlags.ValidateWorldFlagsList(chapter.RequiredWorldFlags, chapter.ForbiddenWorldFlags))
            {
                continue;
            }

            destinationList.Add(chapter);
            countOfApprovedChapters++;
        }

        if (isChallenge && countOfApprovedChapters == 0)
        {
            string isModOn = DorvinoGame.CurrentGame.Narrative.GetQuestFlag("challenge_rampage", "deadwoods.rampage.enabled");
            if (isModOn == "true")
            {
                // Unity's integer Random.Range excludes the upper bound, so any index from 0 to
                // Count-1 can be picked.
                destinationList.Add(candidateChapters[UnityEngine.Random.Range(0, candidateChapters.Count)]);
            }
        }
    }

    /// <summary>
    /// Builds the chapter-selection dialogue. Continuations of the last finished main chapter come
    /// first, then randomly picked side-quest chapters, then randomly picked challenge chapters.
    /// Side quests and challenges are added only while the list holds fewer than 16 entries. The
    /// last main chapter can switch either group off and can supply its own question text.
    /// </summary>
    private void GoToChapterSelection()
    {
        int maximumDialogueOptions = 16;
        List<ChapterDefinition> continuations = new List<ChapterDefinition>();
        bool shouldPresentSideQuestOptions = true;
        bool shouldPresentChallengesOptions = true;
        string raltenexCharmText = "quests.main.defaults.endquestion";

        QuestState mainQuestState = DorvinoGame.CurrentGame.Narrative.MainQuestState;
        if (mainQuestState != null)
        {
            ChapterDefinition lastMainQuestChapter = GetMainStoryLastFinishedChapter(mainQuestState);
            if (lastMainQuestChapter != null)
            {
                // Main continuations are added without regard to maximumDialogueOptions.
                EvaluateAndAddChapters(lastMainQuestChapter.ParentQuest.Id, lastMainQuestChapter.NextChapters, continuations);
                shouldPresentSideQuestOptions = !lastMainQuestChapter.IgnoreSecondaries;
                shouldPresentChallengesOptions = !lastMainQuestChapter.IgnoreChallenges;

                if (lastMainQuestChapter.HasEndQuestion)
                {
                    raltenexCharmText = lastMainQuestChapter.EndQuestionId;
                }
            }
        }

        if (shouldPresentSideQuestOptions)
        {
            List<ChapterDefinition> sideQuestsChapters = new List<ChapterDefinition>();
            ReadOnlyCollection<QuestState> activeQuestsStates = DorvinoGame.CurrentGame.Narrative.GetActiveQuests();
            foreach (QuestState quest in activeQuestsStates)
            {
                if (quest == null)
                {
                    continue;
                }

                if (quest.QuestId == CurrentStory.MainQuest.Id)
                {
                    continue;
                }

                // Only InProgress quests contribute: finished and uninitialised ones are skipped
                // here, and any other state passes through the checks below without adding
                // anything.
                if (quest.CurrentQuestState == ProgressState.Finished || quest.CurrentQuestState == ProgressState.Uninitialized)
                {
                    continue;
                }

                QuestDefinition questDefinition = CurrentStory.GetQuest(quest.QuestId);

                if (questDefinition == null)
                {
                    Debug.LogWarning("There's a quest that has a questState but no actual quest object: " + quest.QuestId);
                    continue;
                }

                if (quest.CurrentQuestState == ProgressState.InProgress)
                {
                    // A quest that has not entered a chapter yet offers its starting chapter.
                    if (string.IsNullOrEmpty(quest.CurrentChapterId))
                    {
                        if (questDefinition.StartingChapter != null)
                        {
                            sideQuestsChapters.Add(questDefinition.StartingChapter);
                        }
                    }
                    else
                    {
                        ChapterDefinition chapterState = CurrentStory.GetChapter(quest.QuestId, quest.CurrentChapterId);
                        if (chapterState == null)
                        {
                            continue;
                        }

                        if (quest.CurrentChapterState == ProgressState.InProgress)
                        {
                            // An interrupted chapter is offered again as it is, or, when
                            // ResetToIfInProgress is set, replaced by the eligible next chapters
                            // of that reset point.
                            if (chapterState.ResetToIfInProgress == null)
                            {
                                sideQuestsChapters.Add(chapterState);
                            }
                            else
                            {
                                EvaluateAndAddChapters(quest.QuestId, chapterState.ResetToIfInProgress.NextChapters, sideQuestsChapters);
                            }
                        }

                        if (quest.CurrentChapterState == ProgressState.Finished)
                        {
                            EvaluateAndAddChapters(chapterState.ParentQuest.Id, chapterState.NextChapters, sideQuestsChapters);
                        }
                    }
                }
            }

            // When any side-quest chapter is on offer, main continuations flagged OnlyShowIfLonely
            // are dropped; they stay only when no side-quest chapter competes.
            if (sideQuestsChapters.Count > 0)
            {
                List<ChapterDefinition> disposableChapters = new List<ChapterDefinition>();
                foreach (ChapterDefinition chapter in continuations)
                {
                    if (chapter.OnlyShowIfLonely)
                    {
                        disposableChapters.Add(chapter);
                    }
                }

                // Removed in a second pass because a List cannot be changed while foreach is
                // enumerating it.
                foreach (ChapterDefinition chapter in disposableChapters)
                {
                    continuations.Remove(chapter);
                }
            }

            // Draws without repetition by removing each drawn chapter; a null draw is discarded
            // but still uses up its entry.
            while (continuations.Count < maximumDialogueOptions && sideQuestsChapters.Count > 0)
            {
                ChapterDefinition randomSideQuest = sideQuestsChapters.RandomElement(Random.Range);
                sideQuestsChapters.Remove(randomSideQuest);
                if (randomSideQuest != null)
                {
                    continuations.Add(randomSideQuest);
                }
            }
        }


        if (shouldPresentChallengesOptions && continuations.Count < maximumDialogueOptions)
        {
            List<ChapterDefinition> challengeChapters = new List<ChapterDefinition>();

            foreach (QuestDefinition questDefinition in CurrentStory.ChallengeQuests)
            {
                if (questDefinition == null)
                {
                    continue;
                }

                EvaluateAndAddChapters(questDefinition.Id, questDefinition.Chapters, challengeChapters, isChallenge: true);
            }

            // Same random draw as for side quests, filling only the slots left below 16. Example:
            // 12 entries and 10 eligible challenges add 4 of them.
            while (continuations.Count < maximumDialogueOptions && challengeChapters.Count > 0)
            {
                ChapterDefinition randomChallenge = challengeChapters.RandomElement(Random.Range);
                continuations.Add(randomChallenge);
                challengeChapters.Remove(randomChallenge);
            }
        }

        // The player's pick is handled in RaltenexDialogue_OnChapterSelected.
        DorvinoGame.Director.DoRaltenexDialogue(RaltenexDialogueData.ChapterSelect(raltenexCharmText, continuations), RaltenexDialogue_OnChapterSelected);
    }

    private void GoToCrossroads()
    {
        DorvinoGame.CurrentGame.MapTransition.SetupAsNewScene("crossroads_camp", "LevelStart");
        DorvinoGame.Director.LoadNextLevel();
    }

    private void GoToLeshyVillage()
    {
        // Looks up a fixed chapter of the "leshy_q4" quest; if the story lacks it, the method logs
        // an error and stays put.
        ChapterDefinition chapter = CurrentStory.GetChapter("leshy_q4", "leshy_q4.finished");

        if (chapter == null)
        {
            DorvinoDebug.LogError("Cannot find leshy village chapter!");
            return;
        }

        HandleStartOfNewChapter(chapter);
    }
    
    private void GoToChapter(string questId, string chapterId)
    {
        ChapterDefinition chapter = CurrentStory.GetChapter(questId, chapterId);

        if (chapter == null)
        {
            DorvinoDebug.LogError("Cannot find " + chapterId + "!");
            return;
        }

        HandleStartOfNewChapter(chapter);
    }

    private void GoToVillage()
    {
        QuestState mainQuest = DorvinoGame.CurrentGame.Narrative.MainQuestState;
        // The village chapter is looked up in whichever quest the main quest state names.
        ChapterDefinition chapter = CurrentStory.GetChapter(mainQuest.QuestId, "village");

        if (chapter == null)
        {
            DorvinoDebug.LogError("Cannot find village chapter!");
            return;
        }

        HandleStartOfNewChapter(chapter);
    }

    private void GoToEndgame()
    {
        QuestState mainQuest = DorvinoGame.CurrentGame.Narrative.MainQuestState;
        ChapterDefinition chapter = CurrentStory.GetChapter(mainQuest.QuestId, "endgame");

        if (chapter == null)
        {
            DorvinoDebug.LogError("Cannot find endgame chapter!");
            return;
        }

        HandleStartOfNewChapter(chapter);
    }

    /// <summary>
    /// With exactly one next chapter it starts that chapter directly; with several it falls back to
    /// the selection dialogue.
    /// </summary>
    private void AdvanceMainChapter()
    {
        ChapterDefinition chapter = GetCurrentChapter();

        if (chapter.NextChapters.Count == 0)
        {
        }

        if (chapter.NextChapters.Count == 1)
        {
            ChapterDefinition goToChapter = chapter.NextChapters[0];
            HandleStartOfNewChapter(goToChapter);
        }

        if (chapter.NextChapters.Count > 1)
        {
            //We don't know which one is the main story.
            GoToChapterSelection();
        }
    }

    /// <summary>
    /// Chapters that need a mod choice first show the mod dialogue and return;
    /// RaltenexDialogue_OnModsSelected then moves to the chapter and loads it with the chosen mod.
    /// If the mod dialogue would have no choices, the chapter starts with no mod.
    /// </summary>
    private void HandleStartOfNewChapter(ChapterDefinition goToChapter)
    {
        if (goToChapter.NeedsModsChoice())
        {
            RaltenexDialogueData modSelectionData = RaltenexDialogueData.ModsSelect(goToChapter);
            if (modSelectionData.RaltenexChoiceSet.Choices != null && modSelectionData.RaltenexChoiceSet.Choices.Count > 0)
            {
                DorvinoGame.Director.DoRaltenexDialogue(modSelectionData, RaltenexDialogue_OnModsSelected);
                return;
            }
        }

        // The narrative is updated and saved before the level is set up and loaded.
        MoveToChapter(goToChapter);
        DorvinoGame.CurrentGame.MapTransition.SetupAsNewLevel(goToChapter, null);
        DorvinoGame.Director.LoadNextLevel();
    }

    private void RaltenexDialogue_OnChapterSelected(RaltenexDialogueResults dialogueResults, object callbackTag)
    {
        // Closing without a choice, or a choice that carries no chapter data, resumes gameplay
        // where the player already is.
        if (!dialogueResults.PlayerSelection.HasValue)
        {
            DorvinoGame.Director.StartGameplay();
            return;
        }

        ChapterSelectData data = dialogueResults.PlayerSelection.Value.Data as ChapterSelectData;
        if (data == null)
        {
            DorvinoGame.Director.StartGameplay();
            return;
        }

        ChapterDefinition goToChapter = data.GoToChapter;

        HandleStartOfNewChapter(goToChapter);
    }

    private void RaltenexDialogue_OnModsSelected(RaltenexDialogueResults dialogueResults, object tag)
    {
        if (!dialogueResults.PlayerSelection.HasValue)
        {
            DorvinoGame.Director.StartGameplay();
            return;
        }

        ChapterModsChoiceData data = dialogueResults.PlayerSelection.Value.Data as ChapterModsChoiceData;
        if (data == null)
        {
            DorvinoGame.Director.StartGameplay();
            return;
        }

        ChapterDefinition goToChapter = data.GoToChapter;
        MoveToChapter(goToChapter);

        DorvinoGame.CurrentGame.MapTransition.SetupAsNewLevel(goToChapter, data.SelectedMod);
        DorvinoGame.Director.LoadNextLevel();
    }

    /// <summary>
    /// Runs on the PlayerDied event. It advances story-event timing, sets the per-death world
    /// flags, stops any running conversation, caches the dead player's entity, and opens the death
    /// dialogue with the options from GetDeathOptions.
    /// </summary>
    private void OnPlayerDeath(DorvinoEventArgs args)
    {
        DorvinoGame.CurrentGame.Narrative.AdvanceStoryEventsTick();
        DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("give_bread", "true");
        DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("CampCrowPaidNow", "no");
        DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("refresh_merchant", "true");

        DialogueManager.StopConversation();
        PlayerRefEventArgs deathArgs = args as PlayerRefEventArgs;
        playerEntity = deathArgs.Player.Entity;

        List<DeathOptionSubtypeData> newChoicesOnDeath = GetDeathOptions(playerEntity);

        DorvinoGame.Director.DoRaltenexDialogue(RaltenexDialogueData.Death(newChoicesOnDeath, playerEntity), RaltenexDialogue_OnDeathSelected);
    }

    /// <summary>
    /// Applies the chosen death option. Revive paths post RevivePlayersOnNextGameplayStart before
    /// StartGameplay(false), so the revive is queued when gameplay resumes; the savior NPC branch
    /// spawns the NPC instead of posting. Crossroads and final death leave the level. A missing or
    /// unreadable selection revives the player at 20% health.
    /// </summary>
    private void RaltenexDialogue_OnDeathSelected(RaltenexDialogueResults dialogueResults, object callbackTag)
    {
        bool doFallback = false;
        DeathChoiceData deathChoice = null;
        if (dialogueResults.PlayerSelection.HasValue)
        {
            RaltenexDialogueChoice selection = dialogueResults.PlayerSelection.Value;
            deathChoice = selection.Data as DeathChoiceData;
            if (deathChoice == null)
            {
                //In theory, this shouldn't happen.
                doFallback = true;
            }
        }
        else
        {
            //Force revive the player.
            doFallback = true;
        }

        if (doFallback)
        {
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.RevivePlayersOnNextGameplayStart,
                new DeathReviveEventArgs
                {
                    ReviveType = DeathReviveType.RevivedByMagic,
                    HealthPercentage = 0.2f
                });
            DorvinoGame.Director.StartGameplay(false);
            return;
        }

        switch (deathChoice.Choice.DeathOptionSubtype)
        {
            case DeathOptionSubtype.WorldFlagOption:

                if (!string.IsNullOrEmpty(deathChoice.Choice.FlagID))
                {
                    DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag(deathChoice.Choice.FlagID, deathChoice.Choice.FlagNewValue);
                }

                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.RevivePlayersOnNextGameplayStart,
                    new DeathReviveEventArgs
                    {
                        ReviveType = DeathReviveType.RevivedByMagic,
                        HealthPercentage = 1f
                    });
                DorvinoGame.Director.StartGameplay(false);
                break;

            // Only queues a revive of type RevivedAtACost; the cost itself is not charged in this
            // method.
            case DeathOptionSubtype.PayACostOption:
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.RevivePlayersOnNextGameplayStart,
                    new DeathReviveEventArgs
                    {
                        ReviveType = DeathReviveType.RevivedAtACost,
                        HealthPercentage = 1f
                    });
                DorvinoGame.Director.StartGameplay(false);
                break;

            case DeathOptionSubtype.MagicItemOption:
                // The item is used up before any help arrives.
                DorvinoGame.CurrentGame.Player.Inventory.RemoveItem(deathChoice.Choice.MagicItemID, playerEntity);

                //If death has a special SaviorNPC, just spawn it, instead of looking for helpers to spawn.
                if (deathChoice.Choice.SaviorNPC != null)
                {
                    DorvinoGame.CurrentGame.Achievements.AwardAchievement("achievement.boss_helper");
                    GameObject npc = deathChoice.Choice.SaviorNPC.Spawn(playerEntity.transform.position);
                    SaviorBehaviour savior = npc.GetComponent<SaviorBehaviour>();
                    savior.SetReadyToRevive();

                    CombatMoves moves = npc.GetComponent<CombatMoves>();
                    // The mask has only the Enemy layer's bit set, so the savior's move targets
                    // enemies.
                    moves.ExecuteCombatMove(deathChoice.Choice.SaviorCombatMoveName, deathChoice.Choice.AnimationName, 1 << LayerMask.NameToLayer("Enemy"), transform, 
                                            force: true);
                }
                else if (deathChoice.Choice.HelpersCount > 0 && deathChoice.Choice.Helpers != null && deathChoice.Choice.Helpers.Count > 0)
                {
                    // Each coroutine spawns one helper, so HelpersCount helpers appear, each after
                    // its own 0.2 s delay.
                    for (int i = 0; i < deathChoice.Choice.HelpersCount; i++)
                    {
                        StartCoroutine(SpawnHelpers(deathChoice.Choice, playerEntity));
                    }

                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.RevivePlayersOnNextGameplayStart,
                        new DeathReviveEventArgs
                        {
                            ReviveType = DeathReviveType.RevivedByMagic,
                            HealthPercentage = 1f
                        });
                }
                else
                {
                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.RevivePlayersOnNextGameplayStart,
                        new DeathReviveEventArgs
                        {
                            ReviveType = DeathReviveType.RevivedByMagic,
                            HealthPercentage = 1f
                        });
                }

                DorvinoGame.Director.StartGameplay(false);
                break;

            case DeathOptionSubtype.CrossroadDeathOption:
                DorvinoGame.CurrentGame.Player.Charms.ClearBlessings(playerEntity);

                // During the ambush, dying halves bad luck instead of adding to it, clears the
                // ambush flag and returns to the crossroads. Otherwise the normal penalty applies
                // and the chapter restarts.
                if (DorvinoGame.CurrentGame.WorldFlags.FlagHasState("zaldezo_is_during_ambush", "true"))
                {
                    DoAmbushDeathPenalty();
                    DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("zaldezo_is_during_ambush", "false");
                    GoToCrossroads();
                }
                else
                {
                    DoDeathPenalty();
                    DorvinoGame.Director.RestartChapter();
                }
                    
                break;

            case DeathOptionSubtype.FinalDeathOption:
                DoFinalDeath();
                break;
        }
    }

    /// <summary>
    /// Posts its two events, records the early death on the main quest, marks the endgame chapter
    /// active with the dead icon, then loads that chapter.
    /// </summary>
    private void DoFinalDeath()
    {
        Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.CheatBrezhnevEnd, null);
        Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateWeaponsDisplay, null);
        DorvinoGame.CurrentGame.Narrative.SetQuestFlag("zaldezo_main_quest", "zaldezo_end", "early_dead");
        DorvinoGame.CurrentGame.Narrative.ActiveChapterEnd();
        DorvinoGame.CurrentGame.Narrative.UpdateActiveChapter("zaldezo_main_quest", "endgame", ProgressState.InProgress, "icon_main_quest_dead");
        GoToEndgame();
    }

    /// <summary>
    /// After the personality summary, perks are offered only when at least one is available.
    /// </summary>
    private void RaltenexDialogue_AfterPersonalityEventsDialogue(RaltenexDialogueResults dialogueResults, object callbackTag)
    {
        RaltenexDialogueData perkSelection = RaltenexDialogueData.PersonalityPerkSelect();
        if (perkSelection.RaltenexChoiceSet.Choices.Count > 0)
        {
            DorvinoGame.Director.DoCharmSelection(perkSelection, RaltenexDialogue_OnCharmSelection);
        }
        else
        {
            DorvinoGame.Director.StartGameplay();
        }
    }

    private void RaltenexDialogue_OnCharmSelection(RaltenexDialogueResults dialogueResults, object callbackTag)
    {
        // Re-reads the entity from the first player, because this path can run without a death
        // having set the field.
        playerEntity = Globals.Instance.CurentGameState.Players[0].Entity;

        // Comparing a nullable to null is the same test as HasValue.
        if (dialogueResults.PlayerSelection != null && dialogueResults.PlayerSelection.Value.Data != null)
        {
            PerkChoiceData selection = dialogueResults.PlayerSelection.Value.Data as PerkChoiceData;
            PersonalCharmDefinition personalCharmDefinition = selection.Choice;

            DorvinoGame.CurrentGame.Player.Charms.AddPerk(playerEntity, personalCharmDefinition);
            DorvinoGame.CurrentGame.PersonalityTracker.Reset();
            // Taking a perk spends the whole XP bar, resetting XP to zero and clearing the
            // personality tracking.
            DorvinoGame.CurrentGame.Player.XP = 0;
        }

        // Saves whether or not a perk was chosen.
        DorvinoGame.SaveCurrentGameData();

        Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.RefreshCharmUI, null);
        DorvinoGame.Director.StartGameplay();
    }

    /// <summary>
    /// Marks newChapter as in progress in the narrative and saves at once.
    /// </summary>
    private void MoveToChapter(ChapterDefinition newChapter)
    {
        DorvinoGame.CurrentGame.Narrative.UpdateActiveChapter(newChapter.QuestId, newChapter.Id, ProgressState.InProgress, newChapter.IconId);
        DorvinoGame.SaveCurrentGameData();
    }

    private void StartCrossroads()
    {
        // Saves on arrival at the hub, then opens the personality summary only when the XP bar is
        // full.
        DorvinoGame.SaveCurrentGameData();
        if (ShouldPresentCharmChoice())
        {
            DorvinoGame.Director.DoRaltenexDialogue(RaltenexDialogueData.DoPersonalitySummary(), RaltenexDialogue_AfterPersonalityEventsDialogue);
        }
        else
        {
            DorvinoGame.Director.StartGameplay();
        }
    }

    private void StartLoadedChapter(ChapterDefinition chapter)
    {
        if (chapter == null)
        {
            throw new Exception("Chapter is null. Check if chapter has invalid ParentQuest");
        }

        // Resets the per-chapter usage flags to "not_used" and saves before the chapter begins.
        DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("second_wind", "not_used");
        DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("trinket_phone_used", "not_used");
        DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("fake_kopek_first_item_used", "not_used");
        DorvinoGame.CurrentGame.WorldFlags.UpdateOrCreateNewFlag("fake_kopek_second_item_used", "not_used");
        DorvinoGame.SaveCurrentGameData();

        bool isActiveChapterFinished = DorvinoGame.CurrentGame.Narrative.IsActiveChapterFinished();

        // A chapter that the narrative already reports as finished skips the start conversation.
        if (chapter.HasRaltenexStartConversation && !isActiveChapterFinished)
        {
            // No callback is passed here, unlike the other dialogues in this class.
            DorvinoGame.Director.DoRaltenexDialogue(RaltenexDialogueData.FromConversation(chapter.ChapterStartConversation), null);
        }
        else
        {
            DorvinoGame.Director.StartGameplay();
        }
    }

    /// <summary>
    /// Resolves the narrative's active quest state to its chapter definition in CurrentStory;
    /// returns null when no quest is active.
    /// </summary>
    private ChapterDefinition GetCurrentChapter()
    {
        QuestState activeQuest = DorvinoGame.CurrentGame.Narrative.CurrentActiveQuestState;
        if (activeQuest != null)
        {
            ChapterDefinition activeChapter = CurrentStory.GetChapter(activeQuest.QuestId, activeQuest.CurrentChapterId);
            return activeChapter;
        }

        return null;
    }

    private ChapterDefinition GetMainStoryLastFinishedChapter(QuestState questState)
    {
        if (questState == null)
        {
            return null;
        }

        string lastFinishedChapterId = questState.GetLastFinishedChapterId();
        if (lastFinishedChapterId == "village")
        {
            //Fail-safe. In theory, this shouldn't happen.
            //Village shouldn't be a source location in the chapters tree.
            //However, if something went wrong on the main story, we do a recovery search for a chapter marked as finished.
            QuestDefinition mainStory = CurrentStory.MainQuest;
            // The scan keeps the last main-quest chapter, in list order, whose flag equals
            // "finished" ignoring case. Example: with chapters village, a, b and c, where a and b
            // are finished, b is chosen. If none is finished, the id stays "village".
            for (int chapterIterator = 0; chapterIterator < mainStory.Chapters.Count; chapterIterator++)
            {
                ChapterDefinition chapter = mainStory.Chapters[chapterIterator];
                if (chapter.Id == "village")
                {
                    continue;
                }

                if (string.Compare(DorvinoGame.CurrentGame.Narrative.GetQuestFlag(mainStory.Id, chapter.Id), "finished", true) == 0)
                {
                    lastFinishedChapterId = chapter.Id;
                }
            }

            // Writes the recovered id back into the quest state, so the next lookup starts from
            // it.
            questState.LastFinishedChapterId = lastFinishedChapterId;
        }

        ChapterDefinition lastFinishedChapter = CurrentStory.GetChapter(questState.QuestId, lastFinishedChapterId);

        // Falls back to the main quest's starting chapter so that chapter selection still has a
        // source.
        if (lastFinishedChapter == null)
        {
            DorvinoDebug.LogError("Something wrong with Main Story! GetMainStoryLastFinishedChapter didn't find any chapter");
            lastFinishedChapter = CurrentStory.MainQuest.StartingChapter;
        }

        return lastFinishedChapter;
    }

    /// <summary>
    /// True once current XP has reached MaxXP. Example: 150 XP with MaxXP 100 gives 1.5, which is
    /// true. With MaxXP 0, any positive XP gives infinity (true) and zero XP gives NaN (false).
    /// </summary>
    private bool ShouldPresentCharmChoice()
    {
        CharacterStats stats = Globals.Instance.CurentGameState.Players[0].GetComponent<CharacterStats>();
        float maxXp = stats[Stat.MaxXP];
        float currentXP = DorvinoGame.CurrentGame.Player.XP;

        float xpPercentage = currentXP / maxXp;

        return xpPercentage >= 1f;
    }

    private void DoAmbushDeathPenalty()
    {
        Entity player = Globals.Instance.CurentGameState.Players[0].Entity;
        CharacterStats stats = player.GetComponent<CharacterStats>();
        if (stats)
        {
            // Removes half of the current bad luck; for example, 40 drops by 20.
            stats.DecreaseBadLuck(stats.CurrentBadLuck * 0.5f);
        }
    }

    private void DoDeathPenalty()
    {
        Entity player = Globals.Instance.CurentGameState.Players[0].Entity;
        // Halves XP; for example, 80 becomes 40.
        DorvinoGame.CurrentGame.Player.XP = DorvinoGame.CurrentGame.Player.XP * 0.5f;

        CharacterStats stats = player.GetComponent<CharacterStats>();
        if (stats)
        {
            // Adds half of the maximum bad luck; for example, 50 when MaxBadLuck is 100.
            stats.IncreaseBadLuck(stats.MaxBadLuck * 0.5f);
        }
    }

    /// <summary>
    /// Coroutine for one helper. It picks a free spot and shows the puff at once, waits 0.2 s, and
    /// spawns a random helper prefab there. It then applies the optional lifetime and the friendly
    /// buff that follows leader.
    /// </summary>
    private IEnumerator SpawnHelpers(DeathOptionSubtypeData choice, Entity leader)
    {
        Vector2 spawnPosition = GetSpawnLocation(leader, choice.CollisionLayer);
        if (choice.VFXPuff)
        {
            GameObject vfx = choice.VFXPuff.Spawn(spawnPosition);
            vfx.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        }

        GameObject randomUnit = choice.Helpers[Random.Range(0, choice.Helpers.Count)];

        yield return new WaitForSeconds(0.2f);
        GameObject unit = randomUnit.Spawn(spawnPosition);

        // A lifetime of 0 or less leaves the unit's KillAfterTime duration as it is.
        if (choice.HelperLifetime > 0)
        {
            KillAfterTime killScript = unit.GetComponent<KillAfterTime>();

            if (killScript)
            {
                killScript.Duration = choice.HelperLifetime;
            }
        }

        if (choice.BuffToAddToHelpers)
        {
            BuffHolder holder = unit.GetComponent<BuffHolder>();
            // The buff lifetime is set to HelperLifetime even when that value is 0.
            holder.AddAndCustomizeBuff(choice.BuffToAddToHelpers, (Buff buff) =>
            {
                FriendlyBuff friendlyBuff = buff.GetComponent<FriendlyBuff>();
                friendlyBuff.Leader = leader;
                buff.Lifetime = choice.HelperLifetime;
            });
        }
    }

    /// <summary>
    /// Tries up to three random spots offset from the enclosing room's position, or from the
    /// entity's own position when it is in no room. It returns the first spot whose 0.5-radius
    /// circle overlaps nothing on CollisionLayer. After three misses it returns the entity's
    /// position, not the pivot.
    /// </summary>
    private Vector2 GetSpawnLocation(Entity sourceEntity, LayerMask CollisionLayer)
    {
        int attemptsToFind = 0;

        DorvinoRoom room = GetCurrentRoom(sourceEntity);

        Vector2 pivotPosition = (room != null) ? room.transform.position : sourceEntity.transform.position;

        while (attemptsToFind < 3)
        {
            attemptsToFind++;

            Vector2 possibleSpot = pivotPosition + DorvinoMath.RandomOnUnitCircle2(3f);
            Collider2D[] colliders = Physics2D.OverlapCircleAll(possibleSpot, 0.5f, CollisionLayer);
            if (colliders.Length == 0)
            {
                return possibleSpot;
            }
        }

        return sourceEntity.transform.position;
    }

    /// <summary>
    /// The search walks up the transform parents and returns the nearest DorvinoRoom ancestor, or
    /// null.
    /// </summary>
    private DorvinoRoom GetCurrentRoom(Entity sourceEntity)
    {
        // Starts at the parent, so a DorvinoRoom on the entity itself is not considered.
        Transform parent = sourceEntity.transform.parent;
        while (parent != null)
        {
            DorvinoRoom room = parent.GetComponent<DorvinoRoom>();
            if (room)
            {
                return room;
            }

            parent = parent.parent;
        }

        return null;
    }

    /// <summary>
    /// Charges the pay-a-cost penalty on the given entity, which is the parameter and not the field
    /// of the same name. It breaks the hammer, or the tool if that fails, or removes one or two of
    /// the equipped magic item if neither breaks. It then always removes a random equipped
    /// talisman, adds 30% of max bad luck, and takes gold and body parts.
    /// </summary>
    public void DoCostPenalty(Entity playerEntity)
    {
        Inventory inventory = DorvinoGame.CurrentGame.Player.Inventory;

        Weapon hammer = inventory.EquippedHammer;
        Weapon tool = inventory.EquippedTool;
        string magicItem = inventory.EquippedMagicItem;

        bool canDoMeleePenalty = false;
        if (hammer != null)
        {
            if (Globals.Instance.GameActions.TryBreakWeapon(playerEntity, hammer.Data, null, false))
            {
                canDoMeleePenalty = true;
            }
        }

        if (!canDoMeleePenalty)
        {
            if (tool != null)
            {
                if (Globals.Instance.GameActions.TryBreakWeapon(playerEntity, tool.Data, null, false))
                {
                    canDoMeleePenalty = true;
                }
            }
        }


        if (!canDoMeleePenalty)
        {
            if (!string.IsNullOrEmpty(magicItem))
            {
                // Unity's integer Random.Range excludes the upper bound, so this is 1 or 2.
                int removeCount = Random.Range(1, 3);
                inventory.RemoveItem(magicItem, playerEntity, removeCount);
            }
        }

        inventory.RemoveRandomEquippedTalisman(playerEntity);

        CharacterStats playerStats = playerEntity.GetComponent<CharacterStats>();

        if (playerStats)
        {
            playerStats.IncreaseBadLuck(playerStats.MaxBadLuck * 0.3f);
        }

        // Each amount is rolled separately from 13 to 27, since 28 is excluded.
        Globals.Instance.GameActions.ChangeGold(playerEntity, -Random.Range(13, 28));
        Globals.Instance.GameActions.ChangeBodyParts(playerEntity, -Random.Range(13, 28));
    }
}
