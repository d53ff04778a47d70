/*
 * Drives a boss that starts as a dialogue character and becomes an enemy. When the transformation
 * animation reports Complete, TransformationDone shows the boss health bar, turns on the character
 * state, behaviour tree and movement, moves the object to the Enemy layer, hides the dialogue
 * encounter and starts combat through a CombatEncounter found on this object or a parent. During
 * the fight each Hit self event arms a teleport. OnUpdate performs it once no combat move is
 * active and willpower is above zero.
 */
using NodeCanvas.BehaviourTrees;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.engine.UI;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.ui;
using dorvino.code.game.utils;
using Object = System.Object;


namespace dorvino.code.game.behaviours
{
    public class RusalkaBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        private const uint TeleportTriggerEventId = DorvinoEvents.Hit;

        private CombatMoves cm;
        /// <summary>
        /// Set by a hit and cleared only when the teleport move starts, so several hits before then
        /// still give one teleport.
        /// </summary>
        private bool teleportOnNextOcasion = false;
        BehaviourTreeOwner behaviourTree;
        CharacterState charState;
        CharacterStats charStats;
        
        private ShowBossHealthBarOnStart showBossHealth;
        
        DialogueEncounter dialogueEncounter;


        public override void GetReferences()
        {
            base.GetReferences();
            cm = GetComponent<CombatMoves>();
            behaviourTree = GetComponent<BehaviourTreeOwner>();
            charState = GetComponent<CharacterState>();
            charStats = GetComponent<CharacterStats>();
            showBossHealth = GetComponent<ShowBossHealthBarOnStart>();
            // Searched from the parent, so the dialogue encounter can be a sibling; this object
            // must have a parent.
            dialogueEncounter = transform.parent.GetComponentInChildren<DialogueEncounter>();

        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // Waits for any running combat move to finish. With zero willpower the flag stays set,
            // and the teleport happens once willpower is above zero again.
            if (teleportOnNextOcasion && cm.ActiveCombatMove == null)
            {
                if (charStats.CurrentWillpower > 0)
                {
                    teleportOnNextOcasion = false;
                    // The flag is cleared before the move runs, so the next Hit can arm a new
                    // teleport.
                    cm.ExecuteCombatMove("RusalkaTeleport", "disappear");
                }
            }
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == TeleportTriggerEventId)
            {
                if (!teleportOnNextOcasion)
                {
                    teleportOnNextOcasion = true;
                }
            }

            if (eventId == DorvinoEvents.AnimationEvent)
            {
                // Expects AnimationEvent events to carry AnimationEventArgs; only the Complete
                // event of the transformation animation matters here.
                AnimationEventArgs aea = (eventArgs as AnimationEventArgs);
                if (aea.AnimationName == "transformation")
                {
                    if (aea.AnimationEvent == "Complete")
                    {
                        TransformationDone();
                    }
                }
            }
        }


        public void Trigger(params string[] parameters)
        {
        }

        private void TransformationDone()
        {
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShowBossHealthBar,
                new ShowBossHealthBarEventArgs()
                {
                    Entity = entity,
                    CharStats = GetComponent<CharacterStats>()
                });

            charState.enabled = true;
            behaviourTree.enabled = true;
            entity.MovementEnable(true);
            this.gameObject.layer = LayerMask.NameToLayer("Enemy");
            // Turns off the dialogue encounter once the boss switches to combat.
            dialogueEncounter.gameObject.SetActive(false);


            StartCombat();
        }

        private void StartCombat()
        {
            CombatEncounter ce = GetComponentInParent<CombatEncounter>();
            // With no CombatEncounter on this object or its parents, the boss is still enabled but
            // no encounter combat is started.
            if (ce != null)
            {
                ce.StartNPCCombat(this.transform);
            }
        }
    }
}
