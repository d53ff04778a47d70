/*
 * On any dialogue trigger, fades the screen to black and, after half a second, turns off the
 * dialogue encounter and hides the goat.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.narrative;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    //This behaviour needs the Entity component (Triggered Actor)
    public class GoatPriest : DorvinoBehaviour, ITriggeredActor
    {
        /// <summary>
        /// This object is deactivated when the priest runs away and must be assigned.
        /// </summary>
        public GameObject goat;
        public GameObject dialogueEncounter;

        public void Trigger(params string[] parameters)
        {
            StartCoroutine(RunAway());
        }

        private IEnumerator RunAway()
        {
            FadeToBlack();
            yield return new WaitForSeconds(.5f);
            DisableDialogue();
            goat.SetActive(false);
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
