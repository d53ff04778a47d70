/*
 * Spawns a prefab in place of this object, picked from a priority-ordered list of cases whose
 * checks all pass. Each active frame it processes the persistent LevelGenerationCompleted event
 * under a per-instance name. When that event fires it spawns at once, unless loadOnDemand is set,
 * in which case spawning waits for DemandLoad. Either path deactivates the object afterwards, even
 * when no case matched, and OnUpdate then returns early.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;using dorvino.code.game.utils;


namespace dorvino.code.game.behaviours.dialogue
{
    public class ConditionSwitchPrefabLoader : DorvinoBehaviour
    {
        public bool loadOnDemand;
        public List<PrefabCase> PriorityOrderedCases;

        private bool loaded;
        private string UniqueName;

        public override void GetReferences()
        {
            // The instance ID keeps this name distinct between loaders; it is passed with every
            // ProcessPersistentEvents call.
            UniqueName = "ConditionSwitchPrefabLoader" + GetInstanceID().ToString();
            base.GetReferences();
        }

        // Update is called once per frame
        public override void OnUpdate()
        {
            if (!gameObject.activeSelf) return;
            base.OnUpdate();

            if (Globals.Instance)
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.LevelGenerationCompleted, UniqueName, OnLevelLoaded);
        }

        public void DemandLoad()
        {
            // The flag is set before loading, so a second demand does nothing even when the first
            // found no matching case.
            if (loaded) return;

            loaded = true;
            LoadPrefab();
            gameObject.SetActive(false);
        }

        private void OnLevelLoaded(DorvinoEventArgs eventArgs)
        {
            // skip initial load, wait for demand
            if (loadOnDemand) return;

            LoadPrefab();
            gameObject.SetActive(false);
        }

        public void LoadPrefab()
        {
            GameObject p = SelectPrefab();
            if (p != null)
            {
                GameObject o = p.Spawn(transform.position);
                o.transform.SetParent(transform.parent);
            }
        }
        private GameObject SelectPrefab()
        {
            foreach (PrefabCase pc in PriorityOrderedCases)
            {
                // The first case whose checks all pass wins; a case with null Checks always
                // passes, so it works as a catch-all at the end of the list.
                if (pc.Evaluate()) return pc.Prefab;
            }
            
            return null;
        }
    }

    [System.Serializable]
    public class PrefabCase
    {
        public List<Check> Checks;
        public GameObject Prefab;

        public bool Evaluate()
        {
            bool eval = true;
            if (Checks == null) return true;
            foreach (Check c in Checks)
            {
                eval &= c.Evaluate();
            }
            return eval;
        }
    }
}
