/*
 * Keeps one game-data object alive. Awake keeps the first instance, destroys later copies, and
 * builds the meta and current-game wrappers from the DorvinoData component on the same object.
 * Static accessors expose these and return null or a default while no instance exists.
 * LoadUserDataCoroutine loads global data, settings and then the active save slot or a new first
 * slot, waiting on each completion callback in turn, before it rebuilds the wrappers and marks the
 * game loaded. InitGame and ResetGameData both run through this shared instance and hand control
 * back to the director or the caller.
 */
using System;
using System.Collections;
using dorvino.code.engine;
using dorvino.code.game.user_data;
using dorvino.code.game.user_data.data;
using UnityEngine;

namespace dorvino.code.game.utils
{
    public class DorvinoGame : MonoBehaviour
    {
        /// <summary>
        /// Whether this game was launched with the developer command-line flag
        /// </summary>
        public static bool IsDevMode
        {
            // Scans every command-line argument for a case-insensitive match with one fixed flag.
            // The scan runs again on each access; nothing is cached.
            get
            {
                // ReSharper disable once LoopCanBeConvertedToQuery
                foreach (var t in Environment.GetCommandLineArgs())
                {
                    if (t.Equals("+iamyaga", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    
        #region Singleton
        private static DorvinoGame _instance;

        public bool loaded;

        public GameObject profileLoggingInMessage;
    
        
        /// <summary>
        /// Stays false until LoadUserDataCoroutine finishes, even though Awake has already built a
        /// current game.
        /// </summary>
        public static bool Loaded => _instance && _instance.loaded;

        public static DorvinoGameState CurrentGame => !_instance ? null : _instance.currentGame;
        
        /// <summary>
        /// Falls back to Default when either the instance or its current game is missing.
        /// </summary>
        public static DifficultyMode CurrentDifficulty => _instance == null ? DifficultyMode.Default : _instance.currentGame == null ? DifficultyMode.Default : _instance.currentGame.Difficulty;

        public static DorvinoMeta MetaData => !_instance ? null : _instance.dorvinoMeta;
        
        public static DorvinoDirector Director => !_instance ? null : _instance.dorvinoDirector;

        public static StoryManager Stories => !_instance ? null : _instance.dorvinoStoryManager;
        #endregion
        
    
        #region Game_Data
        private DorvinoData dorvinoData = null;
        private DorvinoGameState currentGame = null;
        private DorvinoMeta dorvinoMeta = null;
        private DorvinoDirector dorvinoDirector = null;
        private StoryManager dorvinoStoryManager = null;
        
        #endregion
    
        private void Update()
        {
            // Play time accumulates every frame whenever a current game exists, including before
            // user data has loaded.
            if (currentGame != null)
            {
                currentGame.UpdateTimePlayed();
            }
        }

        private void Awake()
        {
            name = "dorvino_game";

            // A later copy destroys its own GameObject; _instance keeps pointing at the first one.
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
            }
            else
            {
                _instance = this;
                
                //Only do refs to existing components, don't create them
                dorvinoData = gameObject.GetComponent<DorvinoData>();
                dorvinoDirector = gameObject.GetComponent<DorvinoDirector>();
                dorvinoStoryManager = gameObject.GetComponent<StoryManager>();
                
                //Creates a memory ref and initial data with pointers intilized to ya
                _instance.dorvinoMeta = new DorvinoMeta(dorvinoData);
                // Built from whatever ActiveSaveSlotData holds before any load.
                // LoadUserDataCoroutine and ResetGameData replace both wrappers once data is in.
                _instance.currentGame = new DorvinoGameState(dorvinoData.ActiveSaveSlotData);
            }
        }

        public static void SaveGlobalData()
        {
            // Both save helpers go through MetaData, so they need an instance to exist.
            MetaData.SaveGlobalData(false);
        }

        public static void SaveCurrentGameData()
        {
            MetaData.GameSaves.SaveCurrentGame(false);
        }

        public static void InitGame()
        {
            // Requires _instance. The director's fresh-game sequence starts only after all user
            // data has loaded.
            _instance.StartCoroutine(InitGameCoroutine());
        }
        
        private static IEnumerator InitGameCoroutine()
        {
            yield return _instance.StartCoroutine(LoadUserDataCoroutine());
            _instance.dorvinoDirector.LoadGameStateAtGameStart();
        }

        public static IEnumerator LoadUserDataCoroutine()
        {
            bool globalDataLoaded = false;
            bool settingsDataLoaded = false;
            bool gameDataLoaded = false;

            
            _instance.dorvinoData.LoadGlobalData(() => { globalDataLoaded = true; });
            while (!globalDataLoaded)
            {
                yield return null;
            }
            
            _instance.dorvinoData.LoadSettingsData(() => { settingsDataLoaded = true; });
            while (!settingsDataLoaded)
            {
                yield return null;
            }
            
            // With no active slot, a first slot is initialized instead; in both cases the same
            // flag ends the wait.
            if (_instance.dorvinoData.HasActiveSaveSlotData())
            {
                _instance.dorvinoData.LoadActiveSaveSlotData(() => { gameDataLoaded = true; });
            }
            else
            {
                _instance.dorvinoData.InitFirstSaveSlotData(() => { gameDataLoaded = true; });
            }

            while (!gameDataLoaded)
            {
                yield return null;
            }
            
            //Creates a memory ref and initial data with pointers intilized to ya
            _instance.dorvinoMeta = new DorvinoMeta(_instance.dorvinoData);
            _instance.currentGame = new DorvinoGameState(_instance.dorvinoData.ActiveSaveSlotData);

            // Set only after the wrappers have been rebuilt, so Loaded turns true only once they
            // reflect the loaded data.
            _instance.loaded = true;

            Cursor.lockState = CursorLockMode.Confined;
            
            //Async load json does not return at the correct asset
            yield return null;
            LocalizedStrings.ChangeLanguage(_instance.dorvinoMeta.Settings.LanguageCode);
        }

        public static void ResetGameData(Action OnDone)
        {
            if (_instance == null)
            {
                return;
            }
            
            // The wrappers are rebuilt from the reset data before OnDone runs, so the callback
            // sees the new state. With no instance, OnDone is not called.
            _instance.dorvinoData.ResetSavedData(() =>
            {
                _instance.dorvinoMeta = new DorvinoMeta(_instance.dorvinoData);
                _instance.currentGame = new DorvinoGameState(_instance.dorvinoData.ActiveSaveSlotData);
                OnDone?.Invoke();
            });
        }
    }
}
