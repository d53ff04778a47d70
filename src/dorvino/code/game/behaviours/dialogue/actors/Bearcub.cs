/*
 * Turns the bear cub dialogue into a fight. The "combat" and "call_momma" triggers hide the
 * dialogue encounter, enable the combat collider and start the room's combat encounter. The
 * "death" trigger plays the death animation on the child skeleton. After combat starts, the cub
 * leaves through CombatOver: immediately, or, when goAwayPostCombat is set, once Condition holds.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.map_generation;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class Bearcub : DorvinoComponent, ITriggeredActor
    {
        public QuestStateCondition Condition;
        public bool goAwayPostCombat;
        public GameObject Vfx;

        private CombatEncounter combatEncounter;
        private DialogueEncounter dialogueEncounter;
        private BoxCollider2D combatCollider;
        private Spine.Unity.SkeletonAnimation skeleton;
        private Entity skeletonEntity;

        private const string AnimationDeath = "death";

        private void Start()
        {
            // Uses the first CombatEncounter found under the enclosing DorvinoRoom. The dialogue
            // search below also includes inactive objects.
            combatEncounter = GetComponentInParent<DorvinoRoom>().GetComponentInChildren<CombatEncounter>();
            combatCollider = combatEncounter.GetComponent<BoxCollider2D>();
            dialogueEncounter = transform.parent.GetComponentInChildren<DialogueEncounter>(true);
            skeleton = GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
            skeletonEntity = skeleton.GetComponent<Entity>();
        }

        public void Trigger(params string[] parameters)
        {
            // Reads parameters[0] directly, so every call needs at least one parameter. Unlisted
            // values do nothing.
            switch (parameters[0])
            {
                case "combat":
                case "call_momma":
                    {
                        StartCombat();
                        break;
                    }
                case AnimationDeath:
                    {
                        skeletonEntity.ChangeAnimation(AnimationDeath);
                        break;
                    }
            }


        }

        private void StartCombat()
        {
            dialogueEncounter.gameObject.SetActive(false);
            combatCollider.enabled = true;
            combatEncounter.StartCombat();

            if (goAwayPostCombat)
            {
                // Go away once combat start
                StartCoroutine(GoAwayPostCombat());
            }
            else
            {
                GoAwayNow();
            }
        }

        private System.Collections.IEnumerator GoAwayPostCombat()
        {
            // Check every 1 sec if the quest has been completed
            while (goAwayPostCombat)
            {
                // The wait comes before the first check, so the cub stays at least one second even
                // when the condition already holds.
                yield return new WaitForSeconds(1);
                bool isValidCondition = DorvinoGame.CurrentGame.Narrative.CheckQuestConditionValid(this.Condition);
                if (isValidCondition)
                {
                    this.CombatOver();
                }
            }
        }
        private void GoAwayNow()
        {
            this.CombatOver();
        }
        public void CombatOver()
        {
            if (Vfx)
            {
                // Spawn poof
                var poof = Vfx.Spawn();
                poof.transform.position = transform.position;
            }

            // Clearing the flag ends the polling loop. Deactivating the parent also deactivates
            // this object, which stops its coroutines.
            this.goAwayPostCombat = false;
            transform.parent.gameObject.SetActive(false);
        }
    }


}
