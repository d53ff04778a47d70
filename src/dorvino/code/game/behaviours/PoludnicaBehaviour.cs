/*
 * Runs a boss NPC that can be fought or removed through story triggers. The "fight" trigger and
 * the FightActor self-event both call InitiateFight. It flips the attack components, hides
 * dialogue, shows the boss health bar, switches to the Enemy layer and starts the room's combat
 * encounter. The "coitus"-style triggers run a coroutine that fades to black. For Zaldezo it hides
 * this actor and spawns a follow-up dialogue; for any other partner it moves that partner,
 * remembers it and enables its isometric components. A later "teleport" deactivates this NPC's
 * parent and the remembered partner. Self-events also chain a stagger after the boiling pitcher
 * move and, on death, can end the chapter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PixelCrushers.DialogueSystem;
using dorvino.code.engine;
using dorvino.code.game.utils;
using dorvino.code.game.map_generation;
using dorvino.code.game.behaviours;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.combat;

namespace dorvino.code.game.behaviours
{
    public class PoludnicaBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        public MonoBehaviour[] attackComponents;
        /// <summary>
        /// InitiateFight and the Zaldezo path of Coitus hide this dialogue object.
        /// </summary>
        public GameObject Dialogue;

        [HideInInspector]
        public CombatEncounter CombatEncounter;

        [Header("Post-hitch Teleport Locations")]
        public Transform PolevikTeleportLocation;
        public Transform CrazyManTeleportLocation;
        public Transform DisembodiedDialogueLocation;

        [Header("MISC")]
        public Renderer renderer;
        public GameObject postCoitusDialogue;
        public GameObject MirrorBeamRoot;

        private CombatMoves cm;
        private CharacterStats stats;
        private CombatBlockerArena blockerArena;

        [HideInInspector]
        public bool triggeredLevel1Anger = false;
        [HideInInspector]
        public bool triggeredLevel2Anger = false;

        /// <summary>
        /// Filled only by the non-Zaldezo branch of Coitus and read by Teleport.
        /// </summary>
        private GameObject partner;
        /// <summary>
        /// When false, the boss's death neither ends the chapter nor sets the quest flag.
        /// </summary>
        public bool endChapterOnDeath = true;

        public override void GetReferences ()
		{
			base.GetReferences ();

			cm = GetComponent<CombatMoves> ();
			stats = GetComponent<CharacterStats> ();
		}

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            // When the pitcher move reaches its recovery start, a stagger move follows. The null
            // checks skip this when no move is active.
            if (eventId == DorvinoEvents.AnimationReachedRecoveryStart && cm != null && cm.ActiveCombatMove != null && cm.ActiveCombatMove.Settings.Name == "Poludnica Boiling Pitcher")
            {
                cm.ExecuteCombatMove("Stagger With Pitcher", "stagger_with_pitcher");
            }

            // Event FightActor starts the fight without dialogue, through the same path as the "fight"
            // trigger.
            if (eventId == DorvinoEvents.FightActor) //outtro_polevik start attacking
            {
                InitiateFight();
            }

            // Ends the active chapter first, then marks "poludnica_love" as "killed" in the main
            // quest.
            if (eventId == DorvinoEvents.Destroyed && endChapterOnDeath == true) // My EntityStoreDetachedEntity (OnKill)
            {
                ActiveChapterEnd();
                SetStoryFlag();
            }
        }
        private void SetStoryFlag()
        {
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag("zaldezo_main_quest", "poludnica_love", "killed");
        }
        private void InitiateFight()
        {
            for (int i = 0; i < attackComponents.Length; i++)
            {
                // Flips rather than sets each component, so starting the fight twice switches the
                // components back off.
                attackComponents[i].enabled = !attackComponents[i].enabled;
            }
            Dialogue.SetActive(false);

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShowBossHealthBar, new ShowBossHealthBarEventArgs()
            {
                Entity = entity,
                CharStats = GetComponent<CharacterStats>()
            });
            entity.MovementEnable(true);
            gameObject.layer = LayerMask.NameToLayer("Enemy");
            StartCombat();
        }

        public void Trigger (params string[] parameters)
        {
            // These substring tests are case-sensitive and independent, so one parameter can start
            // several actions.
            if (parameters [0].Contains ("fight")) {
                InitiateFight();
            }

            if (parameters [0].Contains ("teleport")) {
                StartCoroutine (Teleport ());
            }

            if (parameters [0].Contains ("coitus")) {
                StartCoroutine (Coitus ("Zaldezo"));
            }

            if (parameters [0].Contains ("bedCrazyMan")) {
                StartCoroutine (Coitus ("CrazyMan"));
            }

            if (parameters [0].Contains ("bedPolevikChief")) {
                StartCoroutine (Coitus ("PolevikChief"));
            }
        }
            
        private IEnumerator Teleport ()
        {
            FadeToBlack ();

            yield return new WaitForSeconds (.5f);

            DisableEntireNPC ();

            // Partner is set only by a non-Zaldezo Coitus call; otherwise nothing else is hidden.
            if (partner != null) {
                partner.SetActive (false);
            }
        }
        private IEnumerator Coitus (string actor)
        {
            FadeToBlack ();

            yield return new WaitForSeconds (.5f);

            // In the Zaldezo branch the actor is hidden 0.5 s after the fade starts. The dialogue
            // is switched off 0.1 s later, and the follow-up dialogue spawns 0.5 s after that, 1.1
            // s in total.
            if (actor.Equals ("Zaldezo")) {
                HideActor ();
                yield return new WaitForSeconds (.1f);
                Dialogue.SetActive (false);
                yield return new WaitForSeconds (.5f);
                postCoitusDialogue.Spawn (DisembodiedDialogueLocation.position);
            } else {
                // Finds the partner by its Dialogue System registered name. The partner's parent
                // object is what Teleport later deactivates.
                Transform partnerTransform = PixelCrushers.DialogueSystem.CharacterInfo.GetRegisteredActorTransform (actor);
                partner = partnerTransform.parent.gameObject;
                // Only PolevikChief and CrazyMan are moved. Any other name keeps its position.
                if (actor.Equals ("PolevikChief")) {
                    partnerTransform.position = PolevikTeleportLocation.position;
                } else if (actor.Equals ("CrazyMan")) {
                    partnerTransform.position = CrazyManTeleportLocation.position;
                }

                // The true argument also collects inactive children, so all of them get their
                // IsometricObject enabled.
                IsometricObject[] components = partnerTransform.parent.GetComponentsInChildren<IsometricObject> (true);
                foreach (var component in components) {
                    component.enabled = true;
                }
            }
        }

        void HideActor ()
        {
            renderer.enabled = false;
        }
        void DisableEntireNPC ()
        {
            // Deactivates the parent object, so every sibling under it disappears along with this
            // NPC.
            transform.parent.gameObject.SetActive (false);
        }

        void FadeToBlack ()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack (null);
        }

        public void ActiveChapterEnd()
        {
            // Without an active quest state, the chapter end is skipped.
            if (DorvinoGame.CurrentGame.Narrative.CurrentActiveQuestState == null)
            {
                return;
            }
            DorvinoGame.CurrentGame.Narrative.ActiveChapterEnd();
        }

        private void StartCombat ()
        {
            DorvinoRoom room = GetComponentInParent<DorvinoRoom> ();
            CombatEncounter enc = room.GetComponentInChildren<CombatEncounter> ();

            if (enc != null) {
                enc.StartNPCCombat (this.transform);
            }
        }

    }
}
