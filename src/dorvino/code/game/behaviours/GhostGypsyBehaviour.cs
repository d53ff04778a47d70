/*
 * Drives a ghost NPC that either becomes a boss fight or steps aside, depending on the action
 * string its dialogue passes to Trigger. A fight action swaps in the combat behaviour tree, turns
 * on the attack components and hides the dialogue. It also moves the object to the Enemy layer and
 * starts the room's combat encounter. The teleport and allow_passage actions lower the encounter's
 * extra blockers, and teleport also fades out and deactivates the parent. Destroying the ghost
 * records the quest outcome and ends the active chapter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas.BehaviourTrees;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.combat;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class GhostGypsyBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        public string EncounterTarget = "Zaldezo";
        public MonoBehaviour[] attackComponents;
        public GameObject DialogueSysRoot;

        public BehaviourTreeOwner behaviourTree;
        public BehaviourTree behaviour;

        CombatBlockerArena blockerArena;

        public void Trigger(params string[] parameters)
        {
            // Each keyword is matched as a substring of the first parameter and tested on its own,
            // so one string can run more than one branch.
            if (parameters[0].Contains("fight"))
            {
                // The new tree is assigned first; then the owner is switched off and turned back
                // on at the end of the frame.
                behaviourTree.behaviour = behaviour;
                StartCoroutine(ResetBehaviourTree());
                for (int i = 0; i < attackComponents.Length; i++)
                {
                    attackComponents[i].enabled = true;
                }

                DialogueSysRoot.SetActive(false);
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShowBossHealthBar, new ShowBossHealthBarEventArgs() { Entity = entity, CharStats = GetComponent<CharacterStats>() });
                entity.MovementEnable(true);
                entity.CollidersEnable(true);
                gameObject.layer = LayerMask.NameToLayer("Enemy");
                StartCombat();
            }

            if (parameters[0].Contains("teleport"))
            {
                LowerBlocker();
                StartCoroutine(Teleport());
            }

            if (parameters[0].Contains("allow_passage"))
            {
                LowerBlocker();
            }
        }

        IEnumerator Teleport()
        {
            FadeToBlack();
            // The half-second wait lets the fade run before the ghost's parent object is
            // deactivated.
            yield return new WaitForSeconds(0.5f);
            transform.parent.gameObject.SetActive(false);
        }

        private void FadeToBlack()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack();
        }

        IEnumerator ResetBehaviourTree()
        {
            behaviourTree.enabled = false;
            yield return new WaitForEndOfFrame();
            behaviourTree.enabled = true;
        }

        void DisableDialogue()
        {
            DialogueSysRoot.SetActive(false);
        }

        void LowerBlocker()
        {
            // The encounter is searched for three levels above this transform, so the hierarchy
            // must have that depth.
            CombatEncounter encounter = transform.parent.parent.parent.GetComponentInChildren<CombatEncounter>();
            if (encounter != null)
            {
                foreach (var blocker in encounter.AdditionalBlockers)
                {
                    blocker.Lower();
                }
            }
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if (eventId == DorvinoEvents.Destroyed)
            {
                SetStoryFlag();
                ActiveChapterEnd();
            }
        }

        public void ActiveChapterEnd()
        {
            // Without an active quest state there is no chapter to end, so the call is skipped.
            if (DorvinoGame.CurrentGame.Narrative.CurrentActiveQuestState == null)
            {
                return;
            }

            DorvinoGame.CurrentGame.Narrative.ActiveChapterEnd();
        }

        void StartCombat()
        {
            DorvinoRoom room = GetComponentInParent<DorvinoRoom>();
            CombatEncounter encounter = room.GetComponentInChildren<CombatEncounter>();
            if (encounter != null)
            {
                encounter.StartNPCCombat(this.transform);
            }
        }

        private void SetStoryFlag()
        {
            // These values are set only on destruction, so a ghost that was let pass or teleported
            // away does not set them.
            DorvinoGame.CurrentGame.Narrative.SetQuestFlag("zaldezo_main_quest", "ghost_gypsy", "soldier_helped");
            DorvinoGame.CurrentGame.Narrative.SetQuestSummary("GhostGypsy", "done");
        }
    }
}
