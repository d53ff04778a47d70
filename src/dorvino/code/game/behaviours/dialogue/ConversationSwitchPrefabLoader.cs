/*
 * Spawns one dialogue prefab and sets its DialogueEncounter's conversation path and preserve flag
 * from the first case whose checks pass. When the persistent LevelGenerationCompleted event fires
 * it tries once. If LiveCheckFilters is non-empty and all of its checks pass, OnUpdate keeps
 * retrying every 0.1 seconds while the object stays active. A successful load deactivates the
 * object and sets prefabWasLoaded so no second prefab is spawned; without live checking the object
 * deactivates even when no case matched.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;using dorvino.code.engine.systems;using dorvino.code.game.utils;


namespace dorvino.code.game.behaviours.dialogue
{
    public class ConversationSwitchPrefabLoader : DorvinoBehaviour
    {

        public GameObject Prefab;
        public List<ConversationCase> PriorityOrderedCases;
        public List<Check> LiveCheckFilters;
        private string UniqueName;

        private GameObject spawnedPrefab;
        private bool checkLive;
        private float checkLiveTimeout;
        private bool prefabWasLoaded;

        private DorvinoBusSystem.FrameEventCallback OnLevelLoaded_cb;

        public override void GetReferences()
        {
            UniqueName = "ConversationSwitchPrefabLoader" + GetInstanceID().ToString();
            base.GetReferences();

            // The delegate is built once here and reused by every frame's ProcessPersistentEvents
            // call, rather than converting the method group anew each frame.
            OnLevelLoaded_cb = new DorvinoBusSystem.FrameEventCallback(OnLevelLoaded);
        }

        // Update is called once per frame
        public override void OnUpdate()
        {
            if (!gameObject.activeSelf) return;
            base.OnUpdate();

            if (Globals.Instance)
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.LevelGenerationCompleted, UniqueName, OnLevelLoaded_cb);

            if (checkLive)
            {
                checkLiveTimeout -= Time.deltaTime;
                // checkLiveTimeout starts at 0, so the first retry comes on the next active frame
                // after the event. Later retries come once 0.1 s of deltaTime has elapsed, at 60
                // fps roughly every sixth or seventh frame.
                if (checkLiveTimeout < 0)
                {
                    LoadPrefab();
                    checkLiveTimeout = 0.1f;
                }
            }

        }

        private void OnLevelLoaded(DorvinoEventArgs eventArgs)
        {
            LoadPrefab();

            checkLive = false;
            // The filters are read only once, when the event fires; a null or empty list, or any
            // failing filter, leaves live checking off.
            if (LiveCheckFilters != null && LiveCheckFilters.Count > 0)
            {
                bool evaluation = true;
                foreach (Check f in LiveCheckFilters)
                {
                    evaluation &= f.Evaluate();
                }
                checkLive = evaluation;
            }

            // if no check live, turn off gameobject
            if (!checkLive)
                gameObject.SetActive(false);
        }

        public void LoadPrefab()
        {
            // This guard stops a second spawn if LoadPrefab is called from outside after a
            // successful load.
            if (prefabWasLoaded) return;

            // determine the settings
            ConversationSettings settings = GetConversationSettings();
            if (settings != null)
            {
                // actually load it
                spawnedPrefab = Prefab.Spawn(transform.position);
                spawnedPrefab.transform.SetParent(transform.parent);

                // set settings on encounter
                var encounter = spawnedPrefab.GetComponentInChildren<DialogueEncounter>();
                encounter.conversation = settings.ConversationPath;
                encounter.PreserveConversationState = settings.PreserveConversationState;

                // deactivate switcher (this)
                gameObject.SetActive(false);
                checkLive = false;
                prefabWasLoaded = true;
            }
        }

        private ConversationSettings GetConversationSettings()
        {
            foreach (ConversationCase c in PriorityOrderedCases)
            {
                // EvaluateAll treats a null Checks list as true, so a case without checks matches
                // whenever it is reached.
                if (Check.EvaluateAll(c.Checks)) return c.Settings;
            }

            return null;
        }
    }

    [System.Serializable]
    public class ConversationCase
    {
        public List<Check> Checks;
        public ConversationSettings Settings;
    }
}
