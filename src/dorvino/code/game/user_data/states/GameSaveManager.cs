/*
 * Manages save slots on top of a shared DorvinoData: starting a new game in a fresh slot, deleting
 * another slot, resetting or saving the active game, and choosing which slot is active. Slot
 * summaries and the active slot index live in the global data, so every change to them ends with
 * SaveGlobalData to persist them. Game state is written to the active slot and its summary is
 * refreshed from that same data before the global data is saved.
 */
using System;
using dorvino.code.engine;
using dorvino.code.game.user_data.data;

namespace dorvino.code.game.user_data.states
{
    public class GameSaveManager
    {
        /// <summary>
        /// Shared store that holds the global data, the active slot's game data and the file
        /// operations.
        /// </summary>
        private readonly DorvinoData data;

        public GameSaveManager(DorvinoData data)
        {
            this.data = data;
        }

        public int ActiveSaveSlotIndex => data.GlobalData.ActiveSlotIndex;

        public System.Collections.Generic.List<SaveSlotSummaryData> GetSaveSlotsSummaries()
        {
            return data.GlobalData.SaveSlotSummaries;
        }

        public void InitSaveSlot(string storyId)
        {
            // The new slot must be active first, because the following summary update and write
            // both target the active slot.
            data.CreateAndActivateNewSaveSlot();

            var newData = data.CreateDefaultSaveGameDataFile();
            // The story id is the only value carried into the default data.
            newData.NarrativeData.InitStoryId(storyId);
            data.UpdateActiveSaveSlotSummary(newData);

            data.WriteGameDataToActiveSlot(newData);
            data.SaveGlobalData();
        }

        public void DeleteSaveFromSlot(int index, Action<bool> OnDeleted)
        {
            // Refuses to delete the slot in use and reports failure through the callback.
            if (index == data.GlobalData.ActiveSlotIndex) // do not delete current game
            {
                OnDeleted?.Invoke(false);
                return;
            }

            try
            {
                // An out-of-range index throws here and ends in the catch, which reports false.
                var summary = data.GlobalData.SaveSlotSummaries[index];

                data.GlobalData.SaveSlotSummaries.Remove(summary);

                // shift back selected slot
                if (index < data.GlobalData.ActiveSlotIndex)
                {
                    // Removing an earlier summary moves later ones down by one, so the active
                    // index follows its save; for example, active 3 with slot 1 deleted becomes
                    // active 2.
                    SelectActiveGameSlot(data.GlobalData.ActiveSlotIndex - 1);
                }

                data.SaveGlobalData();

                // The callback is passed on here, so success is reported by the file deletion.
                data.DeleteSaveFile(summary.SavePath, OnDeleted);
            }
            catch (Exception e)
            {
                DorvinoDebug.Log("Exception deleting save slot data : " + e.Message);

                OnDeleted?.Invoke(false);
            }
        }

        public void ResetCurrentGame()
        {
            // Keeps the current story so the reset restarts it instead of clearing it.
            var prevStory = data.ActiveSaveSlotData.NarrativeData.storyId;

            var newData = data.CreateDefaultSaveGameDataFile();
            newData.NarrativeData.InitStoryId(prevStory);

            // The forced write replaces the active slot's data with fresh defaults.
            data.WriteGameDataToActiveSlot(newData, true);
            data.UpdateActiveSaveSlotSummary(newData);

            data.SaveGlobalData(true);
        }

        public void SaveCurrentGame(bool forceSave = false)
        {
            var dataToSave = data.ActiveSaveSlotData;

            data.WriteGameDataToActiveSlot(dataToSave, forceSave);
            data.UpdateActiveSaveSlotSummary(dataToSave);

            data.SaveGlobalData(forceSave);
        }

        public bool GetCurrentGameSaveEnabled()
        {
            return data.GetSaveSlotSaveEnabled();
        }

        public void SelectActiveGameSlot(int index)
        {
            data.GlobalData.ActiveSlotIndex = index;
            // Persists the new index straight away.
            data.SaveGlobalData();
        }
    }
}
