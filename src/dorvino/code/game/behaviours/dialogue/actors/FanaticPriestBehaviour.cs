/*
 * Drives the priest from dialogue. A trigger containing "teleport" fades to black and, after half
 * a second, closes the dialogue and deactivates the priest's parent object. A trigger containing
 * "fight" starts the combat encounter.
 */
using UnityEngine;
using System.Collections;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using dorvino.code.game.narrative;


namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class FanaticPriestBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        public GameObject dialogueEncounter;
        public CombatEncounter CombatEncounter;
        
        public void Trigger(params string[] parameters)
        {
            if (parameters[0].Contains("teleport"))
            {
                StartCoroutine(RunAway());
            }
            if (parameters[0].Contains("fight"))
            {
                if (CombatEncounter == null)
                {
                    // The encounter is found under the grandparent only when it is not assigned in
                    // the Inspector; if it is still missing, the fight request is ignored.
                    CombatEncounter = transform.parent.parent.GetComponentInChildren<CombatEncounter>();
                }

                if (CombatEncounter != null)
                {
                    CombatEncounter.StartCombat();
                }
            }
        }

        private IEnumerator RunAway()
        {
            FadeToBlack();
            yield return new WaitForSeconds(.5f);
            DisableDialogue();
            // Turning off the parent also deactivates this object, so this step comes after the
            // dialogue is closed.
            transform.parent.gameObject.SetActive(false);
        }

        private void FadeToBlack()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack(null);
        }

        private void DisableDialogue()
        {
            dialogueEncounter.SetActive(false);
        }
    }
}
