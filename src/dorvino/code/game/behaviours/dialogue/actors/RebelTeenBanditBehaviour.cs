/*
 * A dialogue actor that acts on trigger parameters from the dialogue system. The substrings
 * "loot1" and "loot2" choose which loot config the entity's death drops. "fight" makes every
 * minion hostile, starts the room's combat encounter, adds targetObject to the ProCamera2D targets
 * and hides the dialogue root. Each frame, Update polls the persistent CombatEncounterCleared
 * event under the "rebel_bandits" key, and when it fires RemoveTarget takes targetObject back out
 * of the camera targets, so the camera follows the target only from fight start until the
 * encounter clears.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.combat;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;
namespace dorvino.code.game.behaviours.dialogue.actors
{
    class RebelTeenBanditBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        public EntityDeath entityDeath;

        public LootDropConfig loot1;
        public LootDropConfig loot2;
        public Transform targetObject;

        public Minions[] minions;

        public GameObject DialogueSysRoot;

        CombatEncounter combatEncounter;
        private DorvinoBusSystem.FrameEventCallback LastEnemyKilled_cb;

        private CameraTarget cameraTarget;
        /// <summary>
        /// Only parameters[0] is checked, by substring, so one string can carry several commands;
        /// if it holds both "loot1" and "loot2", loot2 wins because it is assigned last. Minions
        /// turn hostile before the encounter starts, and an empty parameters array throws.
        /// </summary>
        public void Trigger(params string[] parameters)
        {
            if (parameters[0].Contains("loot1"))
            {
                entityDeath.DropLoot = loot1;
            }

            if (parameters[0].Contains("loot2"))
            {
                entityDeath.DropLoot = loot2;
            }

            if (parameters[0].Contains("fight"))
            {
                for (int i = 0; i < minions.Length; i++)
                {
                    minions[i].SetHostile();
                }
                StartCombat();
                DisableDialogue();
            }
        }

        void StartCombat()
        {
            // The encounter is looked up once, among the children of the parent DorvinoRoom, and
            // then cached; if no room or encounter is found, combat is not started, but the camera
            // target is still added.
            if (combatEncounter == null)
            {

                DorvinoRoom room = GetComponentInParent<DorvinoRoom>();
                if (room != null)
                {
                    combatEncounter = room.GetComponentInChildren<CombatEncounter>();
                }
            }
            if (combatEncounter != null)
            {
                combatEncounter.StartNPCCombat(transform);
            }
            AddRoomToProCam();

        }
        private void Start()
        {
         
            // The delegate is built once and kept in a field, so Update passes the same instance
            // every frame instead of allocating a new one.
            LastEnemyKilled_cb =new DorvinoBusSystem.FrameEventCallback(RemoveTarget);
        }
        private void Update()
        {    
            if (Globals.Instance != null)
            {
           
                Globals.Instance.Events.ProcessPersistentEvents(
                        DorvinoEvents.CombatEncounterCleared,
                        "rebel_bandits",
                        LastEnemyKilled_cb);

            }
        }
        void AddRoomToProCam()
        {

            ProCamera2D proCam = Globals.Instance.InGameCamera.GetComponent<ProCamera2D>();
            // Returns early when targetObject is already a camera target, so triggering "fight"
            // again adds no duplicate entry.
            foreach(CameraTarget ct in proCam.CameraTargets)
            {
                if(ct.TargetTransform == targetObject)
                {
                    return;
                }
            }


            cameraTarget = new CameraTarget();
            cameraTarget.TargetTransform = targetObject;
            cameraTarget.TargetInfluence = 1;


            proCam.CameraTargets.Add(cameraTarget);
        }

        void RemoveTarget(DorvinoEventArgs eventArgs)
        {
            // With no targetObject (unassigned or destroyed), nothing is removed from the camera.
            if (targetObject == null)
            {
                return;
            }

            ProCamera2D proCam = Globals.Instance.InGameCamera.GetComponent<ProCamera2D>();

            for(int i = 0; i < proCam.CameraTargets.Count; i++)
            {
                if (targetObject == proCam.CameraTargets[i].TargetTransform)
                {
                    proCam.CameraTargets.RemoveAt(i);
                }
            }
        }

        private void DisableDialogue() {
            DialogueSysRoot.SetActive(false);
        }
    }
}
