/*
 * Controls a boss NPC through the outcomes of dialogue triggers. Trigger tests the first parameter
 * for three things. A fight request flips the attack components, hides dialogue, shows the boss
 * health bar, moves the object to the Enemy layer and starts the room's combat encounter. An
 * apple-fight marker makes the boss's death lead to the real apple. A fake-apple hand-over
 * redirects the room portal, lowers the blocker and sets the quest flag to "fake". Update plays an
 * anger move once when health drops below half. On the Destroyed self-event, the boss lowers the
 * blocker, kills its tracked minions and, if the apple-fight marker was set, redirects the portal
 * and records "real".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;
using dorvino.code.game.map_generation;
using dorvino.code.game.behaviours;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.combat;


namespace dorvino.code.game.behaviours
{
    public class PolevikBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        /// <summary>
        /// Trigger flips each component's enabled state instead of setting it. These components
        /// must therefore start disabled for the fight to switch them on.
        /// </summary>
        public MonoBehaviour[] attackComponents;
        public GameObject DialogueSysRoot;
        public CombatEncounter CombatEncounter;

        /// <summary>
        /// Spawn-point names that SetPortal writes into the room's Portal.
        /// </summary>
        [Strings.DorvinoProperty("dorvino.code.game.Strings+SpawnPoints.Values")]
        public string trueApplePortal;
        [Strings.DorvinoProperty("dorvino.code.game.Strings+SpawnPoints.Values")]
        public string fakeApplePortal;

        private CombatMoves cm;
        private CharacterStats stats;
        private CombatBlockerArena blockerArena;
        /// <summary>
        /// Makes sure the anger move runs only once.
        /// </summary>
        private bool triggeredAnger = false;
        /// <summary>
        /// Set by the "appleFight" trigger and read in the Destroyed handler.
        /// </summary>
        private bool allowRealAppleOnDeath = false;
        #region Actor Spawning
        /// <summary>
        /// Created by Start or AddMinion, whichever runs first, so a minion added before Start is
        /// kept.
        /// </summary>
        private List<CharacterStats> MinionsRoot;

        public int MaxMinionCount = 5;
        #endregion

        private void Start ()
        {
            if (MinionsRoot == null) {
                MinionsRoot = new List<CharacterStats> ();
            }
        }

        public override void GetReferences ()
        {
            base.GetReferences ();

            cm = GetComponent<CombatMoves> ();
            stats = GetComponent<CharacterStats> ();
        }

        private void Update ()
        {
            // Fires once, the first frame health falls below 50% of maximum.
            if (triggeredAnger == false && stats.HealthRatio < .5) {
                triggeredAnger = true;

                cm.ExecuteCombatMove ("Polevik Boss Anger", "get_angry", default(LayerMask), null, true);
            }
        }

        public void Trigger (params string[] parameters)
        {
            // The test ignores case, so "appleFight" matches here and starts the fight. The
            // case-sensitive check below then also sets the real-apple flag.
            if (parameters[0].IndexOf ("fight", StringComparison.OrdinalIgnoreCase) >= 0) {
                for (int i = 0; i < attackComponents.Length; i++) {
                    attackComponents[i].enabled = !attackComponents[i].enabled;
                }
                DialogueSysRoot.SetActive (false);

                Globals.Instance.Events.PostPersistentEvent (DorvinoEvents.ShowBossHealthBar, new ShowBossHealthBarEventArgs () {
                    Entity = entity,
                    CharStats = GetComponent<CharacterStats>()
                });
                entity.MovementEnable (true);
                gameObject.layer = LayerMask.NameToLayer("Enemy");
                StartCombat ();
            }
            
            if(parameters[0].Contains("appleFight"))
            {
                allowRealAppleOnDeath = true;
            }

            // This path ends the encounter without combat. It sends the portal to the fake-apple
            // spawn point, opens the way and records "fake".
            if (parameters [0].Contains ("giveFakeApple")) {
                SetPortal (fakeApplePortal);    // Change next portal
                AllowPassage ();
                SetStoryFlag("fake");
                DialogueSysRoot.SetActive (false);
            }
        }
        private void SetStoryFlag(string result)
        {
            // The "endedwith" flag of "appleofstrength" ends up holding "fake" or "real",
            // depending on the path taken.
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag("appleofstrength", "endedwith", result);
        }
        private void StartCombat ()
        {
            DorvinoRoom room = GetComponentInParent<DorvinoRoom> ();
            // The encounter is searched among the room's children. If none is found, no combat
            // starts, but the fight setup above has already been applied.
            CombatEncounter enc = room.GetComponentInChildren<CombatEncounter> ();

            if (enc != null) {
                enc.StartNPCCombat (this.transform);
            }
        }
        protected override void OnSelfEvent (uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent (eventId, eventArgs);

            // The real-apple portal and flag apply only if "appleFight" was triggered. Otherwise
            // SetPortal is not called and the portal keeps its current target.
            if (eventId == DorvinoEvents.Destroyed) // My EntityStoreDetachedEntity (OnKill)
            {
                if (allowRealAppleOnDeath == true)
                {
                    SetPortal (trueApplePortal);    // Change next portal
                    SetStoryFlag("real");
                }
               
                // The blocker is lowered on death whichever apple outcome applies.
                AllowPassage ();

                // Kills every stored minion, including any that GetMinionsCount has not yet
                // pruned.
                foreach (CharacterStats stat in MinionsRoot)
                {
                    stat.ForceKillEnemy();
                }
            }
        }

        void SetPortal (string newPortal)
        {
            // Get portal child component
            Portal portal = transform.parent.parent.GetComponentInChildren <Portal> ();

            // Set new portal
            if (portal != null) {
                portal.TargetSpawnPoint = newPortal;
            } else {
                DorvinoDebug.Log (string.Format ("Trying to set portal to {0}, but portal obj not found!", newPortal));
            }
        }

        void AllowPassage ()
        {
            Transform roomTransform = GetComponentInParent<DorvinoRoom> ().transform;
            CombatBlocker blockerArena = null;
            if (roomTransform != null) {
                blockerArena = roomTransform.GetComponentInChildren<CombatBlocker> ();
            }

            if (blockerArena != null) {
                blockerArena.Lower ();
            }
        }

        #region Actor Spawning

        #region Get Minions (< Max_Minions)
        public int GetMinionsCount ()
        {
            if (MinionsRoot == null)
                return 0;
        
            // Walks backwards so RemoveAt does not shift entries not yet visited. For example,
            // [alive, dead, dead] removes index 2, then index 1, and returns 1.
            for (int i = MinionsRoot.Count - 1; i >= 0; i--) {
                if (MinionsRoot [i].CurrentWillpower <= 0) {
                    MinionsRoot.RemoveAt (i);
                }
            }

            return MinionsRoot.Count;
        }

        public void AddMinion (GameObject Minion)
        {
            if (MinionsRoot == null) {
                MinionsRoot = new List<CharacterStats> ();
            }

            // Only the minion's CharacterStats is stored. Whether a minion is alive is later
            // judged by its CurrentWillpower.
            MinionsRoot.Add (Minion.GetComponent <CharacterStats> ());
        }

        #endregion
        #endregion
    }
}
