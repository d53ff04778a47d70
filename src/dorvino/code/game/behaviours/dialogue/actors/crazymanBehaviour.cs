/*
 * Runs the caged madman's dialogue actions. "escape" fades to black, then moves transToMove by
 * escapeFromCageOffset and enables a child IsometricObject. "teleport" fades and then hides the
 * dialogue and the actor. "disableDialogue" closes the dialogue at once. Each is a substring test,
 * so one parameter can start several actions.
 */
using UnityEngine;
using System.Collections;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using dorvino.code.game.narrative;


namespace dorvino.code.game.behaviours.dialogue.actors
{
    //This behaviour needs the Entity component (Triggered Actor)
    public class CrazyManBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        public GameObject dialogueEnc;
        public Transform transToMove;
        public GameObject actor;

        private bool triggered;

        /// <summary>
        /// The default offset moves the target three units down along y.
        /// </summary>
        public Vector3 escapeFromCageOffset = new Vector3(0, -3, 0);

        public void Trigger(params string[] parameters)
        {
            if (parameters[0].Contains("escape"))
            {
                StartCoroutine(FreeFromCage());
            }
            if (parameters[0].Contains("teleport"))
            {
                StartCoroutine(Teleport());
            }
            if (parameters[0].Contains("disableDialogue"))
            {
                dialogueEnc.SetActive(false);
            }
        }

        /// <summary>
        /// Reopens the dialogue encounter that the teleport and disableDialogue paths turn off.
        /// </summary>
        public void EnableDialogue()
        {
            dialogueEnc.SetActive(true);
        }

        private IEnumerator FreeFromCage()
        {
            FadeToBlack();
            yield return new WaitForSeconds(.5f);
            transToMove.position += escapeFromCageOffset;
            // Without the true flag, only active children are searched for the IsometricObject.
            GetComponentInChildren<IsometricObject>().enabled = true;
        }

        private IEnumerator Teleport()
        {
            FadeToBlack();
            yield return new WaitForSeconds(.5f);
            dialogueEnc.SetActive(false);
            actor.SetActive(false);
        }

        private void FadeToBlack()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack(null);
        }
    }
}
