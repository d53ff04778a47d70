/*
 * Keeps the game's three persistent records in memory: settings, global data (which holds the
 * save-slot summaries and the active slot index) and the active slot's game save. It moves them to
 * and from binary files in a save_data folder under Application.persistentDataPath. Every load
 * goes through RetrieveAndDecodeSaveData, which tries the binary file and then a companion ".json"
 * file, and every save goes through EncodeAndStoreSaveData. Both run synchronously and invoke
 * their callback before returning, guarded by separate in-progress flags for loading and saving.
 * Global data must be loaded before the active slot, because the slot's file name is read from the
 * active summary and otherwise falls back to "saveslot_0.dat". When a file cannot be read, a
 * default object is built and written in its place.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using dorvino.code.engine;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.user_data
{
    public class DorvinoData : MonoBehaviour
    {
        // Globally save settings
        public SettingsData Settings = new SettingsData();

        // global narrative context unrelated to character
        public GlobalData GlobalData;

        // ID and all data for current character being played
        public GameSaveData ActiveSaveSlotData;

        /// <summary>
        /// Settable only inside this class; in the shown code Awake is the sole writer, setting
        /// this to true and the quota flag to false.
        /// </summary>
        public static bool iCloudOnline { get; private set; }
        public static bool iCloudQuotaExceeded { get; private set; }

        // States whether a loading/saving action is in progress - preventing nested calls
        private bool isSavingInProgress = false;
        /// <summary>
        /// Both flags are cleared before the completion callback runs, so a callback may itself
        /// start another load or save without being rejected.
        /// </summary>
        private bool isLoadingInProgress = false;

        
        /// <summary>
        /// GameSaveOverride is used only by SetCurrentGameData, and only while Settings.DemoMode is
        /// true.
        /// </summary>
        [Header("Debug/Demo Utilities")]
        public GameSaveDataPreset GameSaveOverride;

        public const string FileNameSettings = "settings.dat";
        public const string FileNameGlobalData = "global_data.dat";
        /// <summary>
        /// These names are relative to the save folder built by GetPersistentSavePath;
        /// FileNameSaveSlot is a format string, so string.Format with 0 gives "saveslot_0.dat".
        /// </summary>
        public const string FileNameSaveSlot = "saveslot_{0}.dat";

        void Awake()
        {
            iCloudOnline = true;
            iCloudQuotaExceeded = false;
            // This is the field-initialized SettingsData; a later LoadSettingsData or reset
            // replaces the Settings object entirely.
            Settings.SetDefaultLanguageName();
            // With runInBackground off, the player loop stops running while the application is
            // unfocused.
            Application.runInBackground = false;
        }

        void Update()
        {
        }

        #region Setters
        // Set current game data to reflect character chosen
        public void SetCurrentGameData(GameSaveData newData)
        {
            ActiveSaveSlotData = newData;
            // In demo mode with a preset assigned, newData is dropped: the preset asset is
            // instantiated and its Data becomes the active data, so callers that already wrote
            // newData to disk end up with memory and disk holding different data.
            if (Settings.DemoMode && this.GameSaveOverride != null)
            {
                GameSaveDataPreset clone = Instantiate(this.GameSaveOverride);
                ActiveSaveSlotData = clone.Data;
            }
        }

        public bool HasActiveSaveSlotData()
        {
            // True only when global data is loaded, the active index is not negative and at least
            // one summary exists; it checks neither that the index is below the count nor that
            // ActiveSaveSlotData is set.
            if (GlobalData == null)
                return false;

            if (GlobalData.ActiveSlotIndex < 0)
                return false;

            if (GlobalData.SaveSlotSummaries == null)
                return false;

            if (GlobalData.SaveSlotSummaries.Count == 0)
                return false;

            return true;
        }
        #endregion

        #region Loaders
        // OnReady is invoked once the data is loaded and we are ready to proceed (with a game start action for example)
        public void InitFirstSaveSlotData(Action OnReady)
        {
            // Create a save slot which will be the active slot
            CreateAndActivateNewSaveSlot();

            // Create a new save data for the user and save it on the disc
            GameSaveData newData = CreateDefaultSaveGameDataFile();
            // The slot must be created before writing so that GetActiveSaveSlotFileName resolves
            // the new summary's SavePath. The summary is then filled and global data saved so the
            // new slot is recorded. GlobalData must already be loaded, since
            // CreateAndActivateNewSaveSlot adds to its summary list.
            WriteGameDataToActiveSlot(newData);
            UpdateActiveSaveSlotSummary(newData);
            SaveGlobalData();

            // Load the new slot data into the active save slot struct
            SetCurrentGameData(newData);

            // invoke OnReady if we have an action set as the finished loading callback
            if (OnReady != null) { OnReady.Invoke(); }
        }

        public void LoadActiveSaveSlotData(Action OnReady)
        {
            // The path comes from GlobalData's active summary, so LoadGlobalData must have
            // finished first; otherwise the slot-0 default name is used.
            string filePath = GetActiveSaveSlotFileName();
            // The callback runs synchronously inside RetrieveAndDecodeSaveData after the loading
            // flag is cleared, so the saves in the fallback branch are not blocked.
            RetrieveAndDecodeSaveData(filePath, (isSuccess, loadedObject) =>
            {
                if (isSuccess)
                {
                    GameSaveData loadedData = (GameSaveData)loadedObject;

                    // store data locally
                    SetCurrentGameData(loadedData);
                }
                else // create default
                {
                    // A missing or undecodable slot file is replaced by fresh data flagged
                    // wasMissingOrCorrupt, written back to the same slot and recorded in the
                    // summary. UpdateActiveSaveSlotSummary indexes SaveSlotSummaries by
                    // ActiveSlotIndex, so an index outside the list throws here.
                    GameSaveData newData = CreateDefaultSaveGameDataFile(true);
                    WriteGameDataToActiveSlot(newData);
                    UpdateActiveSaveSlotSummary(newData);
                    SaveGlobalData();

                    SetCurrentGameData(newData);
                }

                // invoke OnReady if we have an action set as the finished loading callback
                if (OnReady != null) { OnReady.Invoke(); }
            });
        }

        public bool GetSaveSlotSaveEnabled()
        {
            return true;
        }
        #endregion
        #region Global data loaders/setters
        // Load global info for the player/game and not tied to a particular character
        public void LoadGlobalData(Action OnReady)
        {
            // On failure, defaults are created and saved, and CreateDefaultGlobalDataFile also
            // resets the language on the current Settings; OnReady runs in either case.
            RetrieveAndDecodeSaveData(FileNameGlobalData, (isSuccess, loadedObject) =>
            {
                if (isSuccess)
                {
                    GlobalData = (GlobalData)loadedObject;
                }
                else
                {
                    CreateDefaultGlobalDataFile();
                }

                // invoke OnReady if we have an action set as the finished loading callback
                if (OnReady != null) { OnReady.Invoke(); }
            });
        }

        public bool GetGlobalDataSaveEnabled()
        {
            return true;
        }

        // Load the set of generic saved settings for the game
        public void LoadSettingsData(Action OnReady)
        {
            // A loaded object replaces the Settings field outright, so any reference taken to the
            // earlier SettingsData no longer reflects what is saved.
            RetrieveAndDecodeSaveData(FileNameSettings, (isSuccess, loadedObject) =>
            {
                if (isSuccess)
                {
                    Settings = (SettingsData)loadedObject;
                }
                else
                {
                    CreateDefaultSettingsDataFile();
                }

                // invoke OnReady if we have an action set as the finished loading callback
                if (OnReady != null) { OnReady.Invoke(); }
            });
        }

        public bool GetSettingsSaveEnabled()
        {
            return true;
        }

        // Re-initialized the save-date with the starting values (when starting a new game)
        public void ResetSavedData(Action OnDone)
        {
            // Fresh global data must exist before InitFirstSaveSlotData appends its first summary.
            // Settings are reset in between, and OnDone is passed along to run after the slot is
            // written.
            CreateDefaultGlobalDataFile();
            CreateDefaultSettingsDataFile();
            InitFirstSaveSlotData(OnDone);
        }
        #endregion
        #region Saving
        public void WriteGameDataToActiveSlot(GameSaveData data, bool forceSave = false)
        {
            // Each save shows the animation before writing and hides it in the callback.
            // EncodeAndStoreSaveData calls back on every path, including a rejected nested save,
            // so show and hide stay paired.
            SystemAnimations.ShowSavingAnimation();
            string fileName = GetActiveSaveSlotFileName();

            EncodeAndStoreSaveData(fileName, data, (res) =>
            {
                if (res) { DorvinoDebug.Log("All good on saving gameplay data"); }
                SystemAnimations.HideSavingAnimation();
            });
        }

        public void SaveSettingsData(bool delayedWrite = false, bool forceSave = false)
        {
            SystemAnimations.ShowSavingAnimation();
            EncodeAndStoreSaveData(FileNameSettings, Settings, (res) =>
            {
                if (res) { DorvinoDebug.Log("All good on saving settings data"); }
                SystemAnimations.HideSavingAnimation();
            });
        }

        public void SaveGlobalData(bool forceSave = false)
        {
            SystemAnimations.ShowSavingAnimation();
            EncodeAndStoreSaveData(FileNameGlobalData, GlobalData, (res) =>
            {
                if (res) { DorvinoDebug.Log("All good on saving global data"); }
                SystemAnimations.HideSavingAnimation();
            });
        }

        public void DeleteSaveFile(string fileName, Action<bool> OnDeleted)
        {
            // fileName is relative to the save folder; OnDeleted receives false when the file does
            // not exist or deletion throws.
            DeleteFromDisk(fileName, OnDeleted);
        }
        #endregion
        #region Utils
        // This function updates properties for the save file with currently loaded info
        public void UpdateActiveSaveSlotSummary(GameSaveData gameSaveData)
        {
            // Only the in-memory summary of the active slot is changed; SaveGlobalData must be
            // called afterwards to persist it, as both slot loaders do. LastPlayedDate uses local
            // time from DateTime.Now.
            SaveSlotSummaryData saveSlotSummaryData = GlobalData.SaveSlotSummaries[GlobalData.ActiveSlotIndex];
            saveSlotSummaryData.StoryId = gameSaveData.NarrativeData.storyId;
            saveSlotSummaryData.GameTimeInfo.LastPlayedDate = DateTime.Now;
            saveSlotSummaryData.GameTimeInfo.TotalGameTime = gameSaveData.TimingData.TotalGameTime;
            saveSlotSummaryData.ChapterIconId = gameSaveData.NarrativeData.activeChapterIconId;
            saveSlotSummaryData.PersonalityId = gameSaveData.CharacterData.GetTopPersonalityId();
            saveSlotSummaryData.difficultyMode = gameSaveData.Difficulty;
        }

        // Called as a fallback when our save files are corrupted/missing
        public GameSaveData CreateDefaultSaveGameDataFile(bool wasMissingOrCorrupt = false)
        {
            GameSaveData data = new GameSaveData();
            // wasMissingOrCorrupt is true only on the fallback path in LoadActiveSaveSlotData;
            // InitFirstSaveSlotData leaves it false.
            data.wasMissingOrCorrupt = wasMissingOrCorrupt;
            return data;
        }

        // Called as a fallback when our save files are corrupted/missing
        private void CreateDefaultGlobalDataFile()
        {
            // Replaces GlobalData with an empty instance and writes it at once, then resets the
            // language on whatever Settings object is current.
            GlobalData = new GlobalData();
            SaveGlobalData();
            // gets default language from device //
            Settings.SetDefaultLanguageName();
        }

        // Called as a fallback when our save files are corrupted/missing
        private void CreateDefaultSettingsDataFile()
        {
            // The new defaults are written immediately through SaveSettingsData, replacing any
            // unreadable file.
            Settings = new SettingsData();
            SaveSettingsData();
        }

        public void CreateAndActivateNewSaveSlot()
        {
            SaveSlotSummaryData newSaveSlot = new SaveSlotSummaryData();
            GlobalData.SaveSlotSummaries.Add(newSaveSlot);
            // IndexOf after Add yields the appended entry's position; for example, with two
            // existing summaries the active index becomes 2.
            GlobalData.ActiveSlotIndex = GlobalData.SaveSlotSummaries.IndexOf(newSaveSlot);
        }

        // Convenience method to retrieve the active, saved file for the current character and session
        private string GetActiveSaveSlotFileName()
        {
            // "saveslot_0.dat" is returned while global data or its summary list is absent or
            // empty.
            string defaultFileName = string.Format(FileNameSaveSlot, 0);
            if (GlobalData == null)
                return defaultFileName;

            if (GlobalData.SaveSlotSummaries == null)
                return defaultFileName;

            if (GlobalData.SaveSlotSummaries.Count == 0)
                return defaultFileName;

            // An index larger than the count is reset to 0 in GlobalData itself. An index equal to
            // the count, or a negative one, throws in the indexer below and lands in the catch,
            // which returns the slot-0 name without changing the index.
            if (GlobalData.SaveSlotSummaries.Count < GlobalData.ActiveSlotIndex)
                GlobalData.ActiveSlotIndex = 0;

            try
            {
                // SavePath is returned as stored and later joined to the save folder by
                // GetPersistentSavePath.
                string path = GlobalData.SaveSlotSummaries[GlobalData.ActiveSlotIndex].SavePath;
                return path;
            }
            catch (Exception)
            {
                DorvinoDebug.Log("GlobalData not loaded for active game info");
                return defaultFileName;
            }
        }

        // retrieve context from file in bytedata format (binary)
        private bool TryReadByteData(string filePath, out object loadedData)
        {
            loadedData = null;
            // read new file
            byte[] byteData;

            try
            {
                // Any read failure, including a missing file, is logged and reported as false,
                // which sends RetrieveAndDecodeSaveData on to the JSON fallback.
                byteData = System.IO.File.ReadAllBytes(filePath);
            }
            catch(Exception exception)
            {
                DorvinoDebug.Log("Caught exception while loading data form disk: " + filePath + "\n " + exception.Message);
                return false;
            }

            if (byteData == null)
            {
                DorvinoDebug.LogError("empty data loaded!");
                return false;
            }

            // After file has been read we start processing data binary data
            using (MemoryStream stream = new MemoryStream(byteData))
            {
                try
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    // Deserialization goes through SaveDataBinder, so a stream naming any type the
                    // binder rejects throws SerializationException and this read reports false.
                    bf.Binder = new SaveDataBinder();
                    loadedData = bf.Deserialize(stream);
                }
                catch (Exception e)
                {
                    DorvinoDebug.Log("Exception reading loaded data: " + e.Message);
                    return false;
                }
            }

            if (loadedData == null)
            {
                return false;
            }

            return true;
        }

        // Attempt to read content from a json file in the local system
        private bool TryReadJsonData(string filePath, out object loadedData, string fileName)
        {
            loadedData = null;
            string jsonString;
            try
            {
                jsonString = File.ReadAllText(filePath);
            }
            catch(Exception exception)
            {
                DorvinoDebug.Log("caught exception while trying to retrieve json save file: " + filePath + "\n " + exception.Message);
                return false;
            }

            try
            {
                // The target type is chosen by comparing the logical file name with the known
                // names; a name matching none leaves loadedData null and returns false. For
                // example, "settings.dat" is parsed as SettingsData from
                // ".../save_data/settings.dat.json".
                if (fileName == FileNameGlobalData)
                {
                    loadedData = JsonUtility.FromJson<GlobalData>(jsonString);
                }
                if (fileName == FileNameSettings)
                {
                    loadedData = JsonUtility.FromJson<SettingsData>(jsonString);
                }

                // The slot name is recomputed from GlobalData, so a slot file is recognised only
                // if its name equals the active summary's SavePath at call time.
                string gameFile = GetActiveSaveSlotFileName();
                if (fileName == gameFile)
                {
                    loadedData = JsonUtility.FromJson<GameSaveData>(jsonString);

                }
            }
            catch (Exception exception)
            {
                DorvinoDebug.Log("caught exception while trying to convert json file to object: " + fileName + "\n" + exception.Message);
                return false;
            }

            if (loadedData == null)
            {
                return false;
            }

            return true;
        }

        // writes data to disk in bytedata format
        private bool TryWriteByteData(string filePath, object data)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                // Serialization and File.Open sit outside the inner try, so their exceptions reach
                // the catch in EncodeAndStoreSaveData instead of returning false here.
                bf.Serialize(stream, data);
                byte[] byteData = stream.ToArray();

                DorvinoDebug.Log("Writing to disk. Location: " + filePath);
                // FileMode.Create truncates an existing file, or creates a new one, before the
                // bytes are written.
                using (FileStream fileStream = File.Open(filePath, FileMode.Create))
                {
                    try
                    {
                        fileStream.Write(byteData, 0, byteData.Length);
                        fileStream.Close();
                    }
                    catch (Exception e)
                    {
                        DorvinoDebug.Log("Save attempt failed: " + filePath + "\n" + e.Message);
                        fileStream.Close();
                        return false;
                    }
                }
            }

            return true;
        }

        // Same as above but a json exchange mode for debug purposes
        private bool TryWriteJsonData(string filePath, object data)
        {
            try
            {
                // JsonUtility.ToJson with prettyPrint true writes indented text, which is what
                // TryReadJsonData reads back.
                File.WriteAllText(filePath, JsonUtility.ToJson(data, true));
            }
            catch (Exception e)
            {
                DorvinoDebug.Log("Save attempt failed: " + filePath + "\n" + e.Message);
                return false;
            }

            return true;
        }

        private void RetrieveAndDecodeSaveData(string fileName, Action<bool, object> OnFinished)
        {
            // A load started while another is running is not queued; the caller immediately gets
            // (false, null).
            if (isLoadingInProgress)
            {
                DorvinoDebug.LogError("A load was called while another loading process hasn't finished!");
                if (OnFinished != null)
                {
                    OnFinished(false, null);
                }

                return;
            }

            bool success = false; 
            object loadedData = null;
            isLoadingInProgress = true;

            // local file stream bytedata encoded
            string filePath = GetPersistentSavePath(fileName);
            // Binary is tried first; only if it fails is filePath plus ".json" tried, for example
            // "saveslot_0.dat.json".
            success = TryReadByteData(filePath, out loadedData);

            // if some data is missing, we attempt to retrieve a plain text json file, we do this as a fallback to the binary file
            if (!success)
            {
                success = TryReadJsonData(filePath + ".json", out loadedData, fileName);
            }

            // Cleared before OnFinished so that the callback can start another load.
            isLoadingInProgress = false;
            if (OnFinished != null)
            {
                OnFinished(success, loadedData);
            }
        }

        private void EncodeAndStoreSaveData(string fileName, object data, Action<bool> OnFinished)
        {
            // Same rejection pattern as loading: a nested save reports false immediately and
            // writes nothing.
            if (isSavingInProgress)
            {
                DorvinoDebug.Log("Another save is in progress");
                if (OnFinished != null)
                {
                    OnFinished(false);
                }

                return;
            }

            bool success = false;
            isSavingInProgress = true;

            // local write bytedata
            string filePath = null;
            try
            {
                filePath = GetPersistentSavePath(fileName);
                success = TryWriteByteData(filePath, data);
            }
            catch (Exception e)
            {
                DorvinoDebug.Log("Save attempt failed: " + fileName + "\n" + e.Message);
                success = false;
            }

            // debug info purposes
            if (success && DorvinoGame.IsDevMode)
            {
                // In dev mode, a successful binary save also writes an indented JSON copy beside
                // it. Its result is ignored, and this copy is what the load fallback reads.
                TryWriteJsonData(filePath + ".json", data);
            }

            isSavingInProgress = false;
            if (OnFinished != null)
            {
                OnFinished(success);
            }
        }

        private void DeleteFromDisk(string fileName, Action<bool> OnDeleted)
        {
            string filePath = GetPersistentSavePath(fileName);
            bool success = false;

            DorvinoDebug.Log("Deleting file from disk. Location: " + filePath);
            {
                // File.Delete does not throw for a missing file, so this explicit check is what
                // makes a missing file report false.
                if (File.Exists(filePath))
                {
                    try
                    {
                        File.Delete(filePath);
                        success = true;
                    }
                    catch (Exception e)
                    {
                        DorvinoDebug.Log("Exception deleteing file from disk: " + filePath + "\n" + e.Message);
                        success = false;
                    }
                }
                else
                {
                    DorvinoDebug.Log("File at location " + filePath + " does not exist");
                    success = false;
                }
            }

            if (OnDeleted != null)
            {
                OnDeleted(success);
            }
        }

		// get the save operation persistence path, creating the save folder if needed
        private string GetPersistentSavePath(string fileName)
        {
            string persistentDataPath = Application.persistentDataPath;
            string saveFolder = Path.Combine(persistentDataPath, "save_data");

            // The folder is created on demand on each call, so reads and writes work before it
            // exists; for example, "settings.dat" becomes
            // persistentDataPath/save_data/settings.dat.
            if (!Directory.Exists(saveFolder))
            {
                Directory.CreateDirectory(saveFolder);
            }

            string fullPath = Path.Combine(saveFolder, fileName);
            return fullPath;
        }

        // simulates additional loading time before reporting the loaded data
        IEnumerator FakeLoadingTimeIncrease(bool success, object data, Action<bool, object> onDoneLoadingFake)
        {
            DorvinoDebug.Log("fake 0.5 seconds loading time");
            // WaitForSecondsRealtime waits half a second of unscaled time, so it finishes even
            // while Time.timeScale is 0. It then clears the loading flag and reports the values it
            // was given.
            yield return new WaitForSecondsRealtime(0.5f);
            DorvinoDebug.Log("load complete");

            isLoadingInProgress = false;
            if (onDoneLoadingFake != null)
            {
                onDoneLoadingFake(success, data);
            }
        }

        // restricts the types a save file may instantiate to the game's own data and basic system types
        private sealed class SaveDataBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves the type from its assembly-qualified name; an unresolvable or disallowed
            /// type throws SerializationException, which aborts Deserialize and makes
            /// TryReadByteData return false.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Type not allowed in save data: " + typeName);
                }

                return type;
            }

            /// <summary>
            /// Arrays are judged by element type, and generic types by every argument and then by
            /// their open definition. Types from this game's assembly pass; otherwise only
            /// core-library types in the System or System.Collections.Generic namespaces pass. For
            /// example, List&lt;SaveSlotSummaryData&gt; passes because its argument is a game type
            /// and List`1 lives in System.Collections.Generic, while System.IO types fail.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }

                if (type.IsGenericType)
                {
                    foreach (Type argument in type.GetGenericArguments())
                    {
                        if (!IsAllowed(argument))
                        {
                            return false;
                        }
                    }

                    type = type.GetGenericTypeDefinition();
                }

                // Delegates and their serialization holder are refused before the assembly rule,
                // because both belong to the core library's System namespace and would otherwise
                // pass.
                if (typeof(Delegate).IsAssignableFrom(type) || type.FullName == "System.DelegateSerializationHolder")
                {
                    return false;
                }

                if (type.Assembly == typeof(DorvinoData).Assembly)
                {
                    return true;
                }

                string typeNamespace = type.Namespace ?? string.Empty;
                return type.Assembly == typeof(object).Assembly
                    && (typeNamespace == "System" || typeNamespace == "System.Collections.Generic");
            }
        }
        #endregion
    }
}
