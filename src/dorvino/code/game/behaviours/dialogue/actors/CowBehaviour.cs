/*
 * Turns a cow into a bear from dialogue. A trigger containing "turn_into_bear" fades to black, and
 * after half a second it closes the dialogue, spawns the bear prefab at the cow's position, starts
 * NPC combat against it and hides the cow. A trigger containing "disableDialogue" only closes the
 * dialogue. The two checks are independent, so one string can run both.
 */
using UnityEngine;
using System.Collections;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using dorvino.code.game.narrative;
using dorvino.code.engine;


namespace dorvino.code.game.behaviours.dialogue.actors
{
    //This behaviour needs the Entity component (Triggered Actor)
    public class CowBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        public GameObject bear;//Prefab AnimalBear
        public GameObject dialogueEncounter;
        public GameObject cow;

        private GameObject spawnedBear;
        private CombatEncounter combatEncounter;
        public void Trigger(params string[] parameters)
        {
            if (parameters[0].Contains("turn_into_bear"))
            {
                StartCoroutine(TurnToBear());
            }
            if (parameters[0].Contains("disableDialogue"))
            {
                DisableDialogue();
            }
        }

        private IEnumerator TurnToBear()
        {
            FadeToBlack();
            yield return new WaitForSeconds(.5f);
            DisableDialogue();
            SpawnBear(); //Bear game object is to start with disabled otherwise it's animation is going to take some time
            StartCombat();
            cow.SetActive(false); // Pooling not being checked

        }

        private void FadeToBlack()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack(null);
        }

        private void DisableDialogue()
        {
            // The null check lets the cow work without a dialogue encounter assigned.
            if (dialogueEncounter != null)
            {
                dialogueEncounter.SetActive(false);
            }
        }

        private void SpawnBear()
        {
            spawnedBear = bear.Spawn(transform.position);
        }

        private void StartCombat()
        {
            // The encounter is looked up once under the grandparent and then cached; if none is
            // found, combat is not started.
            if (combatEncounter == null)
            {
                combatEncounter = transform.parent.parent.GetComponentInChildren<CombatEncounter>();
            }

            if (combatEncounter != null)
            {
                // Combat targets the spawned bear's first child, so the bear prefab must have one.
                combatEncounter.StartNPCCombat(spawnedBear.transform.GetChild(0));
            }
        }

    }
}
