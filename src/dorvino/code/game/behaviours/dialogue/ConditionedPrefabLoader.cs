/*
 * Spawns a single prefab beside this object once all its conditions pass, optionally rewriting the
 * conversation on the spawned DialogueEncounter. The trigger is the persistent
 * LevelGenerationCompleted event, which is processed each active frame. Without CheckLive the
 * conditions are tested once and the object deactivates whatever the result. With CheckLive a
 * coroutine retests every second until the prefab loads, then deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;using dorvino.code.game.utils;


namespace dorvino.code.game.behaviours.dialogue
{
    public class ConditionedPrefabLoader : DorvinoBehaviour
    {

        [Header("Loading Conditions")]

        public GameObject Prefab;
        public List<Check> Coditions;
        public bool CheckLive;
        private bool isLoaded;
        private string UniqueName;


        [Header("Optional Dialogue Overwrite")]

        public string dialogueToUse = string.Empty;

        public override void GetReferences()
        {
            UniqueName = "ConditionedPrefabLoader" + GetInstanceID().ToString();
            base.GetReferences();
        }

        // Update is called once per frame
        public override void OnUpdate()
        {
            if (!gameObject.activeSelf) return;
            base.OnUpdate();
            
            // Event LevelGenerationCompleted is handled through the callback below; this runs only while the object is
            // active.
            if (Globals.Instance)
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.LevelGenerationCompleted, UniqueName, OnLevelLoaded);
        }

        private void OnLevelLoaded(DorvinoEventArgs eventArgs)
        {
            if (!CheckLive)
            {
                // just run once
                LoadPrefab();
                gameObject.SetActive(false);
            }
            else
            {
                // keep checking every second
                StartCoroutine(CheckLiveCoroutine());
            }
        }

        public void LoadPrefab()
        {
            if (Evaluate())
            {
                // isLoaded is what ends CheckLiveCoroutine, and it is set only when the conditions
                // pass.
                isLoaded = true;
                GameObject o = Prefab.Spawn(transform.position);
                o.transform.SetParent(transform.parent);

                // check and eventually overwrite dialogues parent dialogue
                if (!string.IsNullOrEmpty(dialogueToUse))
                {
                    var dialogueEncounter = o.GetComponentInChildren<DialogueEncounter>(true);
                    if (dialogueEncounter != null)
                        dialogueEncounter.conversation = dialogueToUse;
                }
            }
        }

        public bool Evaluate()
        {
            bool eval = true;
            // A null list counts as passing. Every check is evaluated with no early exit, and a
            // single failure makes the result false.
            if (Coditions == null) return true;
            foreach (Check c in Coditions)
            {
                eval &= c.Evaluate();
            }

            return eval;
        }

        private IEnumerator CheckLiveCoroutine()
        {
            // The wait comes before each attempt, so the earliest spawn is one second after the
            // event; if the conditions start passing 2.5 s after it, the load happens at the 3 s
            // check.
            while (!isLoaded)
            {
                yield return new WaitForSeconds(1.0f);
                LoadPrefab();
            }

            gameObject.SetActive(false);
        }
    }
}
