/*
 * Runs the Leshy boss fight from its dialogue triggers to the post-battle cutscene. A "fight"
 * trigger readies the Leshy behaviours, posts CombatEncounterStarted, finds the room's combat
 * encounter, subscribes to its events, starts it and hides the start dialogue. When this Leshy is
 * destroyed, every other entity under that encounter with CharacterStats is force-killed. The
 * CombatEncounterCleared event then stops the player and plays the defeat cutscene. During the
 * fade-out, the player is moved to "LeshyPostCombat" and the "militia_leader" object is set up.
 * When the cutscene ends, gameplay resumes.
 */
using PixelCrushers.DialogueSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.combat;
using dorvino.code.game.components;
using dorvino.code.game.enums;
using dorvino.code.game.gameplay;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class LeshyBossDialogueBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        public MilitiaLeaderBehaviour MilitiaLeaderBehaviour;
        public CorruptedLeshyBehaviour CorruptedLeshyBehaviour;
        public SmallLeshyBehaviour SmallLeshyBehaviour;

        public string OnDeathCutsceneId;
        public GameObject StartDialogueSysRoot;

        public string postCombatMillerPositionName;

        /// <summary>
        /// Assigned only by the "fight" trigger; the Destroyed handler reads it, so the fight must
        /// have been started first.
        /// </summary>
        private CombatEncounter combatEncounter;
        private Entity playerEntity;

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if (eventId == DorvinoEvents.Destroyed)
            {
                //after leshy dies kill all remaining entities in the fight
                Entity[] fightEntities = combatEncounter.GetComponentsInChildren<Entity>();
                // GetComponentsInChildren also returns Entities on the encounter object itself, so
                // anything with CharacterStats there is force-killed too.
                foreach (Entity fightEntity in fightEntities)
                {
                    // Skips this Leshy, which is already being destroyed.
                    if (fightEntity != entity)
                    {
                        CharacterStats stats = fightEntity.GetComponent<CharacterStats>();
                        if (stats)
                        {
                            stats.ForceKillEnemy();
                        }

                    }
                }
            }
        }
        private void OnCombatEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.CombatEncounterCleared)
            {
                GoToCutscene();
            }
        }

        /// <summary>
        /// The context menu entry lets the cutscene be started from the editor inspector without
        /// fighting.
        /// </summary>
        [ContextMenu("TestGoToCutscene")]
        private void GoToCutscene()
        {
            playerEntity = Globals.Instance.CurentGameState.GetPlayer(0).Entity;
            if (playerEntity)
            {
                ZaldezoCombatMoves zaldezoCombatMoves = playerEntity.GetComponent<ZaldezoCombatMoves>();
                // Buffered and active moves are both dropped and attacks stopped, so no player
                // input carries over into the cutscene.
                zaldezoCombatMoves.FlushBufferedMoves();
                zaldezoCombatMoves.ForceCancelActiveMove(true);
                playerEntity.PostSelfEvent(DorvinoEvents.AttackStop);

                MovementData data = playerEntity.GetComponent<MovementData>();
                data.StopMovement();
            }

            if (string.IsNullOrEmpty(OnDeathCutsceneId))
            {
                // An empty inspector value falls back to the built-in defeat cutscene id.
                OnDeathCutsceneId = "cutscene_dlc_leshy_defeated";
            }
            // CutsceneFadeOutRoutine is passed as an already-created enumerator; the director runs
            // it while the screen is faded out.
            RaltenexEndCutsceneOptions options = new RaltenexEndCutsceneOptions() { callbackOnEnd = DorvinoDirector_CutsceneFinished, routineDuringFadeout = CutsceneFadeOutRoutine(), nextState = GameDirectorState.Dialogue, nextOverlayState = RaltenexOverlayState.RaltenexOverlayStateGame };
            DorvinoGame.Director.DoDialogueCutscene(OnDeathCutsceneId, options);
        }

        IEnumerator CutsceneFadeOutRoutine()
        {
            // Waiting one frame lets the fade-out take effect before the player and actors are
            // moved.
            yield return null;
            LevelRuntime.PlaceEntityAtSpawnPoint(playerEntity, "LeshyPostCombat");
            playerEntity.GetComponent<MovementData>().Facing = Vector2.right;

            GameObject millerGO = GameObject.Find("militia_leader");
            if (millerGO != null)
            {
                millerGO.SetActive(false);
                Vector3 millerPos = millerGO.transform.position;
                // True when the militia leader stands to the right of the player, and used as the
                // forced reverse-flip value.
                bool flip = millerPos.x > playerEntity.transform.position.x;
                AnimationPlayback animationPlayback = millerGO.GetComponent<AnimationPlayback>();
                animationPlayback.ForceReverseFlip = flip;

                IsometricObject isometricObject = millerGO.GetComponent<IsometricObject>();
                isometricObject.enabled = true;
            }

        }

        private void DorvinoDirector_CutsceneFinished()
        {
            DorvinoGame.Director.StartGameplay(true);
        }

        public void Trigger(params string[] parameters)
        {
            // Contains matches any parameter text including "fight"; a single parameter holding
            // both keys runs both branches. At least one parameter is required.
            if (parameters[0].Contains("fight"))
            {
                if (this.SmallLeshyBehaviour)
                {
                    this.SmallLeshyBehaviour.ReadyLeshyForBattle();
                }
                if (this.CorruptedLeshyBehaviour)
                {
                    this.CorruptedLeshyBehaviour.ReadyLeshyForBattle();
                }

                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.CombatEncounterStarted);

                // Subscribing before StartCombat means any event posted while combat starts
                // already reaches OnCombatEvent.
                combatEncounter = DorvinoRoom.GetComponentInSameRoom<CombatEncounter>(this.transform);
                if (combatEncounter)
                {
                    combatEncounter.Entity.RegisterForEvents(OnCombatEvent);
                    combatEncounter.StartCombat();
                }
                if (StartDialogueSysRoot)
                {
                    StartDialogueSysRoot.SetActive(false);
                }
            }
            if (parameters[0].Contains("hide"))
            {
                StartCoroutine(HideWithDelay());
            }
        }

        private IEnumerator HideWithDelay()
        {
            // The two-second delay lets whatever triggered the hide play out before the object is
            // deactivated.
            yield return new WaitForSeconds(2f);
            gameObject.SetActive(false);
        }
    }
}
