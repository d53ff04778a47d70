using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.gameplay;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    // This behaviour needs the Entity component (Triggered Actor)
    public class DrunkenUndeadBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        public GameObject actor;
        public GameObject dialogueEncounter;

        /// <summary>
        /// Every trigger, whatever its parameters, makes the actor disappear.
        /// </summary>
        public void Trigger(params string[] parameters)
        {
            StartCoroutine(Disappear());
        }

        private IEnumerator Disappear()
        {
            FadeToBlack();

            // Zaldezo is found by the "zaldezo" tag and must exist, or the animation calls throw.
            var zaldezo = Globals.Instance.EntityStore.GetEntityWithTag("zaldezo");
            zaldezo.ChangeAnimation("drink", false, 1f, false, false);

            // Zaldezo's drink plays during the fade; he is left looping sleep when the screen clears.
            yield return new WaitForSeconds(.5f);
            zaldezo.ChangeAnimation("sleeping", true, 1f, false, false);
            DisableDialogue();
            actor.SetActive(false);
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
