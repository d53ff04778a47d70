/*
 * Runs one combat room. Entering its trigger, or StartNPCCombat, starts combat: blockers rise, the
 * room's dialogue encounters and portal are switched off, the combat camera and music start, and
 * the current wave's enemies spawn one placeholder per frame. Waves are the child objects named
 * "enemies", each holding a CombatEncounterEnemies counter and indexed by waveCounter. Update
 * waits until the wave reports all dead and a two-second minimum has passed. It then either
 * activates the next wave and starts combat again, or calls EndCombat, which reverses those steps,
 * posts cleared events and a frame freeze, and applies the configured quest flags and chapter
 * progress.
 */
using UnityEngine;
using System.Collections.Generic;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.gameplay;
using dorvino.code.game.map_generation;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;
using System.Collections;

namespace dorvino.code.game.combat
{
    public class CombatEncounter : DorvinoBehaviour
    {
        [Header("Settings")]
        public bool NoTriggerOnPlayerEnter;
        public bool IsBossFight;
        public List<CombatBlocker> AdditionalBlockers;

        [Header("< be careful setting this to true [ActiveChapterEnd()] >")]
        public bool setActiveChapterEnd;

        /// <summary>
        /// Rebuilt from children in Start, so any inspector contents are discarded; list order
        /// follows child order and is the wave order.
        /// </summary>
        [HideInInspector] public List<CombatEncounterEnemies> Enemies;

        [Header("Quest Flags")]
        public bool incrementOnCombatEnd;
        public bool setFlagOnCombatEnd;

        [Header("Chapter Progress")]
        public bool setProgressOnCombatEnd;

        public ProgressState progressState;

        [Header("Set Main Story Flags")]
        public bool setMainFlag;

        /// <summary>
        /// When true, combat start hides every DialogueEncounter in the room and combat end
        /// re-enables those whose first actor is still alive.
        /// </summary>
        public bool disableDialogue = true;

        /// <summary>
        /// Snapshot of the room's dialogue encounters taken on the first disable; reset to null on
        /// re-enable so the next combat takes a fresh one.
        /// </summary>
        private DialogueEncounter[] dial;
        private EntityPlaceholder[] spawnPoints;
        private bool triggeredCombatEnd = false;
        private bool triggeredCombatStart = false;
        public bool FillStaminaOnCombatStart = true;
        private bool enemiesSpawned = false;
        private CombatBlockerArena blockerArena;
        private Transform enemyTrans;
        private Transform enemiesParent;
        private DorvinoRoom room;

        /// <summary>
        /// Becomes true two seconds after a wave finishes spawning, or at once if waveCounter is
        /// out of range; gates the wave-over check in Update.
        /// </summary>
        private bool minimumWaitOver = false;
        /// <summary>
        /// Index of the current wave in Enemies; reset to 0 in Start and increased only by Update
        /// when a wave is cleared.
        /// </summary>
        private int waveCounter = 0;

        [Header("On Combat End")] public string questId = string.Empty;
        public string flagId = string.Empty;
        public string flagValue = string.Empty;
        public string chapterId = string.Empty;
        public string mainQuestId = string.Empty;
        public string mainFlagId = string.Empty;
        public string mainFlagValue = string.Empty;

        /// <summary>
        /// Goes false again between waves because ResetTriggers clears both flags before the next
        /// StartCombat.
        /// </summary>
        public bool IsDuringCombat
        {
            get { return triggeredCombatStart && !triggeredCombatEnd; }
        }

        public void Start()
        {
            waveCounter = 0;
            BuildEnemiesLists();

            if (transform.parent != null)
            {
                // Takes the first active CombatBlockerArena anywhere under the parent, which
                // includes this object's own children.
                blockerArena = transform.parent.GetComponentInChildren<CombatBlockerArena>();
            }

            room = DorvinoRoom.GetParentRoom(transform);

            // Additional blockers start lowered so they only close when combat begins.
            if (AdditionalBlockers.Count > 0)
            {
                for (var i = 0; i < AdditionalBlockers.Count; i++)
                {
                    AdditionalBlockers[i].Lower();
                }
            }

            // The tag and trigger flag are set at runtime so OnTriggerEnter2D fires for the player
            // whatever the prefab was configured with.
            gameObject.tag = "CombatRoom";
            Collider2D collider = GetComponent<Collider2D>();
            if (collider)
            {
                collider.isTrigger = true;
            }
        }

        private void BuildEnemiesLists()
        {
            if (Enemies == null)
            {
                Enemies = new List<CombatEncounterEnemies>();
            }

            Enemies.Clear();

            // Only direct children named exactly "enemies" become waves, and a missing counter
            // component is added to them. Example: children "enemies", "props", "enemies" give two
            // waves, and enemyTrans ends up as the third child.
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform t = transform.GetChild(i);

                if (t.name != "enemies")
                {
                    continue;
                }

                var comp = t.gameObject.GetComponent<CombatEncounterEnemies>();

                if (comp == null)
                {
                    comp = t.gameObject.AddComponent<CombatEncounterEnemies>();
                }

                Enemies.Add(comp);
                enemyTrans = t;
            }
        }

        public void MoveEnemy(Transform transToMove)
        {
            // Reparents into the last "enemies" child found by BuildEnemiesLists, which is not
            // necessarily the current wave's group.
            transToMove.parent = enemyTrans;
        }

        public void ForceRaiseAdditionalBlockers()
        {
            // Raises every listed blocker without the null and active checks StartCombat applies.
            if (AdditionalBlockers.Count > 0)
            {
                for (var i = 0; i < AdditionalBlockers.Count; i++)
                {
                    AdditionalBlockers[i].Raise();
                }
            }
        }

        //checks if all the enemies have died or are dead.
        private bool IsCombatOver()
        {
            // Checks only the current wave; the counter reports false until it has counted at
            // least once.
            return Enemies[waveCounter].AllEnemiesDead;
        }

        //only for NPC combats.
        public void StartNPCCombat(Transform npc)
        {
            // Clearing the start and end flags lets StartCombat run again even if this encounter
            // has already fought.
            ResetTriggers();
            if (enemiesParent == null)
            {
                enemiesParent = Enemies[waveCounter].transform;
            }

            // Moves the NPC's grandparent transform into the current wave group so that wave's
            // counter finds the NPC among its children.
            npc.parent.parent = enemiesParent;
            StartCombat();
        }

        public void ResetTriggers()
        {
            triggeredCombatEnd = false;
            triggeredCombatStart = false;
            // SpawnEnemies sets this back to false when it begins spawning.
            enemiesSpawned = true;
            minimumWaitOver = false;
        }

        public void StartCombat()
        {
            // Repeated trigger entries do nothing; a new wave must call ResetTriggers first to get
            // past this.
            if (triggeredCombatStart)
            {
                return;
            }

            triggeredCombatStart = true;

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.CombatEncounterStarted, null);

            if (blockerArena != null)
            {
                blockerArena.Raise();
            }

            foreach (var blocker in AdditionalBlockers)
            {
                if (blocker == null)
                {
                    continue;
                }

                if (blocker.isActiveAndEnabled)
                {
                    blocker.Raise();
                }
            }

            if (disableDialogue)
            {
                ChangeDialogueStatus(false);
            }

            if (room)
            {
                room.UseCombatCamera(this);
            }

            // Spawning runs as a coroutine, so the stamina refill and music below happen before
            // any enemy has spawned.
            StartCoroutine(SpawnEnemies());

            if (FillStaminaOnCombatStart)
            {
                PlayerReference player = Globals.Instance.CurentGameState.GetPlayer(0);
                CharacterStats stats = player.Entity.GetComponent<CharacterStats>();

                if (stats)
                {
                    // Recovers an amount equal to the maximum, which fills stamina from any
                    // current level.
                    stats.RecoverStamina(stats[Stat.MaxStamina]);
                }
            }

            Globals.Instance.Soundtrack.PlayCombatMusic(IsBossFight);
        }

        private IEnumerator SpawnEnemies()
        {
            if (Enemies == null)
            {
                BuildEnemiesLists();
            }

            // An out-of-range index logs an error and ends the coroutine without spawning
            // anything.
            if (waveCounter >= Enemies.Count)
            {
                Debug.LogError("waveCounter is wrong");
                minimumWaitOver = true;
                yield break;
            }

            enemiesParent = Enemies[waveCounter].transform;
            spawnPoints = enemiesParent.GetComponentsInChildren<EntityPlaceholder>();
            // Keeps Update from judging the wave while placeholders are still spawning.
            enemiesSpawned = false;

            foreach (EntityPlaceholder sp in spawnPoints)
            {
                if (sp == null)
                {
                    continue;
                }

                sp.DoSpawn();
                // Spawns one placeholder per frame.
                yield return null;
            }

            enemiesSpawned = true;
            // Counting only after every spawn starts the wave's counter, which AllEnemiesDead
            // needs before it can report true.
            Enemies[waveCounter].CountEnemies();
            // Even a wave killed instantly is not judged over until two seconds after spawning
            // ends.
            yield return new WaitForSeconds(2f);
            minimumWaitOver = true;
        }

        public void CleanupEnemyBodies()
        {
            // Only the current wave's group is searched; each dead entity tagged "enemy" gets
            // TryRemoveAfterDeath with 10f.
            var list = Enemies[waveCounter].transform.GetComponentsInChildren<EntityDeath>();

            foreach (EntityDeath ed in list)
            {
                if (ed == null || ed.Entity == null)
                {
                    continue;
                }

                if (ed.Entity.IsDead && ed.Entity.HasTag("enemy"))
                {
                    ed.TryRemoveAfterDeath(10f);
                }
            }
        }

        public void EndCombat()
        {
            // Runs at most once per combat; ResetTriggers clears the flag for the next wave or
            // restart.
            if (triggeredCombatEnd)
            {
                return;
            }

            triggeredCombatEnd = true;
            CleanupEnemyBodies();

            if (blockerArena != null)
            {
                blockerArena.Lower();
            }

            foreach (var blocker in AdditionalBlockers)
            {
                if (blocker == null)
                {
                    continue;
                }

                if (blocker.isActiveAndEnabled)
                {
                    blocker.Lower();
                }
            }

            if (room)
            {
                room.UseDefaultCamera();
            }

            if (setActiveChapterEnd)
            {
                ActiveChapterEnd();
            }

            Globals.Instance.Soundtrack.StopCombatMusic();
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.CombatEncounterCleared, new RoomRefEventArgs {room = room});
            
            // Freezes for a duration of 1.0 at a time scale of 0.25.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.FrameFreeze,
                new FrameFreezeEventArgs
                {
                    Duration = 1.0f,
                    TimeScale = 0.25f
                });
            if (disableDialogue)
            {
                ChangeDialogueStatus(true);
            }

            // The cleared event is also posted on this encounter's own entity, after the global
            // one.
            entity.PostSelfEvent(DorvinoEvents.CombatEncounterCleared, null);

            // Setting and incrementing both target questId and flagId; if both options are on, the
            // flag is set to flagValue and then increased by 1.
            if (setFlagOnCombatEnd)
            {
                DorvinoGame.CurrentGame.Narrative.SetQuestFlag(questId, flagId, flagValue);
            }

            if (setMainFlag)
            {
                DorvinoGame.CurrentGame.Narrative.SetQuestFlag(mainQuestId, mainFlagId, mainFlagValue);
            }

            if (incrementOnCombatEnd)
            {
                DorvinoGame.CurrentGame.Narrative.IncrementQuestFlag(questId, flagId, 1);
            }

            if (setProgressOnCombatEnd)
            {
                DorvinoGame.CurrentGame.Narrative.UpdateQuestChapter(questId, chapterId, progressState);
            }

            // Clearing the counter's flag makes AllEnemiesDead false for this wave, so a later
            // restart needs a fresh count.
            Enemies[waveCounter].startedCounting = false;
        }

        private void ChangeDialogueStatus(bool state)
        {
            if (state)
            {
                if (room)
                {
                    // The enable path also finds an inactive portal, while the disable path looks
                    // only at active ones.
                    Portal portal = room.GetComponentInChildren<Portal>(true);

                    if (portal)
                    {
                        portal.TogglePortalUsage(true);
                    }
                }

                if (dial != null)
                {
                    foreach (DialogueEncounter de in dial)
                    {
                        // Only dialogues whose first actor has a living Entity come back;
                        // dialogues with no actors or a dead first actor stay hidden.
                        if (de != null && de.actors.Length > 0 && de.actors[0] != null)
                        {
                            Entity entity = de.actors[0].GetComponent<Entity>();
                            if (entity != null && !entity.IsDead)
                            {
                                de.gameObject.SetActive(true);
                            }
                        }
                    }
                    dial = null;
                }
            }
            else
            {
                if (room)
                {
                    Portal portal = room.GetComponentInChildren<Portal>();

                    if (portal)
                    {
                        portal.TogglePortalUsage(false);
                    }

                    // Stored at the first wave, only the dialogues that are on, so the enable path
                    // turns just those back on after the fight.
                    if (dial == null)
                    {
                        dial = room.GetComponentsInChildren<DialogueEncounter>();
                    }

                    foreach (DialogueEncounter de in dial)
                    {
                        de.gameObject.SetActive(false);
                    }
                }
            }
        }

        private void Update()
        {
            if (!IsDuringCombat)
            {
                return;
            }

            // Example with three waves: clearing waves 0 and 1 advances the counter, and clearing
            // wave 2 meets waveCounter >= 2 and ends combat.
            if (enemiesSpawned && IsCombatOver() && minimumWaitOver)
            {
                if (waveCounter >= Enemies.Count - 1)
                {
                    EndCombat();
                }
                else
                {
                    waveCounter++;
                    ResetTriggers();
                    // The next group is activated before StartCombat because the spawn coroutine's
                    // GetComponentsInChildren skips inactive placeholders.
                    Enemies[waveCounter].gameObject.SetActive(true);
                    // Each new wave goes through StartCombat again, so blockers, dialogue, camera,
                    // stamina and music are all reapplied.
                    StartCombat();
                }
            }

            if (triggeredCombatStart && enemiesSpawned && !triggeredCombatEnd)
            {
                // Kill events are consumed under this object's name only once the current wave has
                // spawned.
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityKilled, gameObject.name, OnEntityKilled);
            }
        }

        private void OnEntityKilled(DorvinoEventArgs eventArgs)
        {
            var entityKilledEventArgs = eventArgs as EntityKilledEventArgs;
            // The killed entity is passed along, but the counter simply recounts the wave.
            Enemies[waveCounter].OnEnemyKilled(entityKilledEventArgs.Entity);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag != "Player")
            {
                return;
            }

            // With this set, combat begins only through StartNPCCombat or a direct StartCombat
            // call.
            if (NoTriggerOnPlayerEnter)
            {
                return;
            }

            PlayerCharacter player = other.GetComponent<PlayerCharacter>();
            // The object tagged "Player" must carry a PlayerCharacter component.
            player.CurrentCombatEncounter = this;
            StartCombat();
        }

        public void ActiveChapterEnd()
        {
            // Does nothing when there is no active quest state.
            if (DorvinoGame.CurrentGame.Narrative.CurrentActiveQuestState == null)
            {
                return;
            }

            DorvinoGame.CurrentGame.Narrative.ActiveChapterEnd();
        }
    }
}
