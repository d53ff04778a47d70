using System.Collections.ObjectModel;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;
using System.Collections.Generic;
using dorvino.code.engine;

namespace dorvino.code.game.user_data.states
{
    // User data for everything that has to do with game progress
    // QusetId, ChapterId etc.
    public class Narrative
    {
        /// <summary>
        /// This object is shared with the caller, and every method changes it directly.
        /// </summary>
        private NarrativeData data;

        public Narrative(NarrativeData data)
        {
            this.data = data;
        }

        /// <summary>
        /// Setup init story and quest id, make this as a check to know if
        /// we are a new character
        /// </summary>
        /// <param name="questId"></param>
        /// <param name="chapterId"></param>
        /// <param name="iconId"></param>
        public void InitMainStory(string questId, string chapterId, string iconId)
        {
            // Ids are lowercased so lookups match whatever casing callers use.
            if (questId == null) return;
            if (chapterId == null) return;
            questId = questId.ToLowerInvariant();
            chapterId = chapterId.ToLowerInvariant();

            //First entry is the main quest state
            data.mainQuestId = questId;

            // This also makes the quest the active quest shown in the HUD.
            UpdateActiveChapter(questId, chapterId, ProgressState.InProgress, iconId);
        }

        public string CurrentStoryId { get { return data.storyId; } }

        /// <summary>
        /// Quest currently shown in the Hud.
        /// </summary>
        public QuestState CurrentActiveQuestState { get { return data.GetQuestState(data.currentActiveQuestId); } }

        public QuestState MainQuestState { get { return data.GetQuestState(data.mainQuestId); } }

        /// <summary>
        /// Start the quest, and leave the chapter id in placeholder unkown.
        /// </summary>
        public void StartQuest(string questId)
        {
            var questData = GetQuestState(questId);
            // Only an absent or Uninitialized quest is started. Repeated calls don't reset the
            // chapter or show the notification again.
            if (questData != null && questData.CurrentQuestState != ProgressState.Uninitialized)
                return;
            // The chapter id is null with Uninitialized state, so the chapter stays unknown until
            // UpdateQuestChapter sets it.
            UpdateQuestChapterState(questId, ProgressState.InProgress, null, ProgressState.Uninitialized);
            // When Globals is absent, the state is still updated but no notification is shown.
            if (Globals.Instance)
                Globals.Instance.GameActions.ShowQuestNotification(questId, "Notification.QuestStart");
        }

        public void EndQuest(string questId)
        {
            var st = GetQuestState(questId);
            // Ending a quest twice does nothing the second time, so the notification is shown
            // once.
            if (st != null && st.CurrentQuestState == ProgressState.Finished)
                return;
            UpdateQuestChapterState(questId, ProgressState.Finished, null, ProgressState.Finished);
            if (Globals.Instance)
                Globals.Instance.GameActions.ShowQuestNotification(questId, "Notification.QuestEnd");
        }

        public void UpdateQuestChapter(string questId, string chapterId, ProgressState chapterState)
        {
            UpdateQuestChapterState(questId, ProgressState.InProgress, chapterId, chapterState);
        }

        /// <summary>
        /// Check internally if the quest is already started or finished.
        /// </summary>
        /// <param name="questId"></param>
        /// <param name="questState"></param>
        /// <param name="chapterId"></param>
        /// <param name="chapterState"></param>
        private void UpdateQuestChapterState(string questId, ProgressState questState,
            string chapterId, ProgressState chapterState)
        {
            if (questId == null) return;
            // Quest ids are stored lowercase. Chapter ids are stored as given.
            questId = questId.ToLowerInvariant();

            // look for quest state with id
            var storyQState = data.GetQuestState(questId);

            // if not found create a quest state and add it
            if (storyQState == null)
            {
                storyQState = new QuestState() { QuestId = questId };
                data.activeQuests.Add(storyQState);
            }

            // Finished is terminal for the quest state, but the chapter fields below are still
            // overwritten.
            if (storyQState.CurrentQuestState != ProgressState.Finished)
                storyQState.CurrentQuestState = questState;
            storyQState.CurrentChapterId = chapterId;
            storyQState.CurrentChapterState = chapterState;

            //if the chapter finished we set the last finished chapter id
            if (chapterState == ProgressState.Finished)
            {
                // This quest and chapter pair is logged and skipped. The chapter state above is
                // already written, but LastFinishedChapterId and the finished flag are not.
                if (chapterId == "village" && questId == "zaldezo_main_quest")
                {
                    DorvinoDebug.LogError("BIG ERROR, TELL ROBIN ABOUT THIS!");
                    return;
                }
               
                storyQState.LastFinishedChapterId  = chapterId;
                // Chapter progress doubles as a quest flag named by the chapter id, for example
                // flag "forest" = "finished". SetQuestFlag ignores a null chapter id, so EndQuest
                // writes no flag.
                SetQuestFlag(questId, chapterId, "finished");
            }

            if (chapterState == ProgressState.InProgress)
            {
                SetQuestFlag(questId, chapterId, "InProgress");
            }
        }

        public bool IsActiveChapterFinished()
        {
            var storyQuest = CurrentActiveQuestState;
            // With no active quest, the chapter counts as finished.
            return (storyQuest == null ? true : storyQuest.CurrentChapterState == ProgressState.Finished);
        }

        public void UpdateActiveChapter(string questId, string chapterId, ProgressState chapterState, string chapterIconId)
        {
            data.currentActiveQuestId = questId;

            // The icon changes only for a real icon outside the village chapter. Once the dead
            // main quest icon is set, it stays.
            if (!string.IsNullOrEmpty(chapterIconId) 
                && chapterIconId != "icon_none"
                && chapterId != "village"
                && data.activeChapterIconId != "icon_main_quest_dead")
            {
                data.activeChapterIconId = chapterIconId;
            }

            // currentActiveQuestId keeps questId as passed. UpdateQuestChapter lowercases only its
            // own copy.
            UpdateQuestChapter(questId, chapterId, chapterState);
        }

        /// <summary>
        /// Set active chapter to Finished
        /// </summary>
        public void ActiveChapterEnd()
        {
            // CurrentActiveQuestState is looked up again on each access. These checks stop the
            // update when the quest, its id or its chapter is missing.
            if (CurrentActiveQuestState == null)
                return;
            if (CurrentActiveQuestState.QuestId == null)
                return;
            if (CurrentActiveQuestState.CurrentChapterId == null)
                return;
            string qid = CurrentActiveQuestState.QuestId;
            string cid = CurrentActiveQuestState.CurrentChapterId;
            UpdateQuestChapter(qid, cid, ProgressState.Finished);
        }

        public void UpdateActiveChapterState(ProgressState chapterState)
        {
            // This requires an active quest: a null qstate throws here.
            QuestState qstate = CurrentActiveQuestState;
            UpdateQuestChapter(qstate.QuestId, qstate.CurrentChapterId, chapterState);
        }

        public int RandomSeed
        {
            get { return data.RandomSeed; }
            set { data.RandomSeed = value; }
        }

        /// <summary>
        /// Story event support:
        /// Instead of using quest flags to track events use the events database.
        /// This will create context on when we do stuff 
        /// New events overwrite old ones, the global event history has a max length.
        /// </summary>
        /// <param name="eventId"></param>

        public void StoryEventRecord(string eventId)
        {
            // The list may be null in loaded data, so it is created on first use.
            if (data.storyEvents == null)
                data.storyEvents = new List<StoryEventEntry>();
            // find the first element with event id
            StoryEventEntry entry = data.storyEvents.Find(x => x.EventId == eventId);

            if (entry == null)
            {
                // if not found create a new entry and add it to the list
                entry = new StoryEventEntry { EventId = eventId };
                data.storyEvents.Add(entry);
            }

            //Update the event timestamp and the global event tick
            entry.Timestamp = data.storyEventsTick;
        }

        /// <summary>
        /// How many ticks ago did the event happen
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public int StoryEventAge(string eventId)
        {
            if (data.storyEvents == null)
                return -1;
            // find the first element with event id
            StoryEventEntry entry = data.storyEvents.Find(x => x.EventId == eventId);

            if (entry == null)
            {
                // never recorded
                return -1;
            }            
            
            // For example, at tick 7 an event recorded at tick 4 has age 3. -1 means the event was
            // never recorded.
            return data.storyEventsTick - entry.Timestamp;
        }

        /// <summary>
        /// Check if the event ocurred prior to the current tick.
        /// Return false if the event never occured
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public bool StoryEventIsOld(string eventId)
        {
            // Both never recorded (-1) and same tick (0) return false.
            return StoryEventAge(eventId) > 0;
        }

        /// <summary>
        /// Check if the event occurred on the same tick.
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public bool StoryEventIsFresh(string eventId)
        {
            return StoryEventAge(eventId) == 0;
        }

        /// <summary>
        /// increment the global story tick.
        /// </summary>
        public void AdvanceStoryEventsTick()
        {
            // Events recorded before this call become old, and events recorded after it are fresh.
            data.storyEventsTick++;
        }

        public bool ResumeDataAvailable()
        {
            // Resuming needs both a main quest id and a stored state for that quest.
            if (string.IsNullOrEmpty(data.mainQuestId))
                return false;
            if (MainQuestState == null)
                return false;
            return true;
        }

        /// <summary>
        /// this is the saved version of the flags that where added
        /// by dialogs and quests so the story can progress depending on
        /// player action
        /// </summary>
        /// <param name="questId"></param>
        /// <param name="flagId"></param>
        /// <param name="flagValue"></param>
        public void SetQuestFlag(string questId, string flagId, string flagValue = "true")
        {
            if (questId == null) return;
            if (flagId == null) return;
            flagId = flagId.ToLowerInvariant();
            questId = questId.ToLowerInvariant();

            // Setting this value also awards an achievement. The compare runs after lowercasing,
            // so any casing triggers it.
            if(questId == "zaldezo_main_quest" && flagId == "vodnik_peace" && flagValue == "killed")
            {
                DorvinoGame.CurrentGame.Achievements.AwardAchievement("achievement.vodnik_kill");
            }

            // make sure that the questId exists if not create a state
            var qs = GetQuestState(questId);
            if (qs == null)
            {
                // The quest is created as Uninitialized, so StartQuest can still start it later.
                UpdateQuestChapterState(questId, ProgressState.Uninitialized, null, ProgressState.Uninitialized);
                qs = GetQuestState(questId);
            }

            // find the result in list
            var flag = qs.Flags.Find(x => string.Compare(x.FlagId, flagId, true) == 0);
            // not found in list, create an element and set it in the list
            if (flag == null)
            {
                // Lookup ignores case. Ids and values are stored lowercase, and a null value is
                // stored as null, which HasFlag reads as unset.
                flag = new QuestFlag() { FlagId = flagId.ToLowerInvariant() };
                qs.Flags.Add(flag);
            }

            // set values
            flag.FlagValue = flagValue == null ? null : flagValue.ToLowerInvariant();
        }

        /// <summary>
        /// this is the saved version of the flags that where added
        /// by dialogs and quests so the story can progress depending on
        /// player action
        /// </summary>
        /// <param name="questId"></param>
        /// <param name="flagId"></param>
        public string GetQuestFlag(string questId, string flagId)
        {
            if (questId == null) return null;
            if (flagId == null) return null;

            // find qstate with questid
            var qs = GetQuestState(questId);
            if (qs == null)
            {
                return null; // null means false
            }
            if (qs.Flags == null)
            {
                return null;
            }

            // The match ignores case, and null entries are skipped.
            for (int i = 0; i < qs.Flags.Count; i++)
            {
                var f = qs.Flags[i];
                if (f == null)  continue;
                if(string.Compare(f.FlagId, flagId, true) == 0)
                    return f.FlagValue;
            }

            return null;
        }

        public int GetQuestFlagAsInt(string questId, string flagId)
        {
            if (questId == null) return 0;
            if (flagId == null) return 0;

            string val = GetQuestFlag(questId, flagId);
            int ret;
            // A missing or non-numeric value reads as 0.
            if (val == null || !int.TryParse(val, out ret))
                ret = 0;
            return ret;
        }

        public void IncrementQuestFlag(string questId, string flagId, int value = 1)
        {
            if (questId == null) return;
            if (flagId == null) return;
            string val = GetQuestFlag(questId, flagId);
            // A missing or non-numeric value counts as 0, so an absent flag incremented by 1
            // becomes "1".
            if (string.IsNullOrEmpty(val))
                val = "0";
            int ret;
            if (!int.TryParse(val, out ret))
                ret = 0;
            ret += value;
            SetQuestFlag(questId, flagId, ret.ToString());
        }

        public bool HasFlag(string questId, string flagId)
        {
            // A flag stored with a null value also counts as absent.
            return GetQuestFlag(questId, flagId) != null;
        }

        public void ClearFlag(string questId, string flagId)
        {
            if (questId == null) return;
            if (flagId == null) return;
            questId = questId.ToLowerInvariant();
            flagId = flagId.ToLowerInvariant();

            // find qstate with questid
            var qs = GetQuestState(questId);
            if (qs == null)
            {
                // if not found early out
                return;
            }
            // An exact match is enough here, since SetQuestFlag stores ids lowercase.
            var flag = qs.Flags.Find(x => x.FlagId == flagId);

            if (flag == null) return;

            qs.Flags.Remove(flag);
        }

        public void ClearFlags(string questId)
        {
            if (questId == null) return;
            questId = questId.ToLowerInvariant();

            // find qstate with questid
            var qs = GetQuestState(questId);
            if (qs == null)
            {
                // if not found early out
                return;
            }
            qs.Flags.Clear();
        }

        public void SetQuestSummary(string questId, string summaryId)
        {
            if (questId == null) return;
            questId = questId.ToLowerInvariant();

            // find qstate with questid
            var qs = GetQuestState(questId);
            if (qs == null)
            {
                // if not found create a quest state
                UpdateQuestChapterState(questId, ProgressState.InProgress, null, ProgressState.Uninitialized);
                qs = GetQuestState(questId);
            }

            // set values
            if (qs != null)
                qs.SummaryId = summaryId;
        }

        public QuestState GetQuestState(string questId)
        {
            return data.GetQuestState(questId);
        }

        public bool ValidateQuestFlagsList(string questId, List<QuestFlag> requriedFlags, List<QuestFlag> forbiddenFlags)
        {
            // An empty quest id means there is no condition, so validation passes.
            if (string.IsNullOrEmpty(questId))
                return true;
            QuestState storyQuest = GetQuestState(questId);
            // An unknown quest fails, even when only forbidden flags are given.
            if (storyQuest == null)
            {
                return false;
            }

            // check for required falgs
            if (requriedFlags != null)
            {
                if (requriedFlags.Count > 0)
                {
                    for (int i = 0; i < requriedFlags.Count; i++)
                    {
                        var rf = requriedFlags[i];
                        string val = GetQuestFlag(questId, rf.FlagId);
                        // A required flag must equal its value, ignoring case. A missing flag
                        // (null) matches only a null required value.
                        if (string.Compare(val, rf.FlagValue, System.StringComparison.InvariantCultureIgnoreCase) != 0)
                        {
                            // failed
                            return false;
                        }
                    }
                }
            }
            // check for forbidden flags
            if (forbiddenFlags != null)
            {
                if (forbiddenFlags.Count > 0)
                {
                    for (int i = 0; i < forbiddenFlags.Count; i++)
                    {
                        var ff = forbiddenFlags[i];
                        string val = GetQuestFlag(questId, ff.FlagId);
                        // A flag is rejected when its value equals the forbidden value. A missing
                        // flag matches a null forbidden value.
                        if (string.Compare(val, ff.FlagValue, System.StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // failed
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public ReadOnlyCollection<QuestState> GetActiveQuests()
        {
            // This is a read-only view over the live list, so later changes show through it.
            return data.activeQuests.AsReadOnly();
        }

        public bool CheckQuestConditionValid(QuestStateCondition condition)
        {
            bool result = true;

            if (string.IsNullOrEmpty(condition.QuestId))
                return true;
            QuestState storyQuest = GetQuestState(condition.QuestId);
            // An unknown quest satisfies only a not-started check.
            if (storyQuest == null)
            {
                if (condition.CheckNotStarted)
                    return true;

                return false;
            }
            // Started means neither Uninitialized nor Finished.
            if (condition.CheckStarted)
                result &= (storyQuest.CurrentQuestState != ProgressState.Uninitialized
                && storyQuest.CurrentQuestState != ProgressState.Finished);

            if (condition.CheckNotStarted)
                result &= (storyQuest.CurrentQuestState == ProgressState.Uninitialized);

            if (condition.CheckChapterId)
                result &= storyQuest.CurrentChapterId == condition.ChapterId;

            if (condition.CheckChapterState)
                result &= storyQuest.CurrentChapterState == condition.ChapterState;

            // The flag compare is exact and case-sensitive. Not inverts only this flag check.
            if (condition.CheckFlag)
                result &= (GetQuestFlag(condition.QuestId, condition.FlagId) == condition.FlagValue) ^ condition.Not;
            return result;
        }
    }
}
