/*
 * On a dialogue trigger whose first parameter is exactly "hide", fades the screen to black. Half a
 * second later it turns off the dialogue encounter and then this actor's own GameObject.
 */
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
    public class FakeTzarBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        public GameObject dialogueEncounter;

        public void Trigger(params string[] parameters)
        {
            // This is an exact comparison, unlike the substring checks the other actors use.
            if (parameters[0].Equals("hide"))
            {
                StartCoroutine(HideCo());
            }
        }

        private IEnumerator HideCo()
        {
            FadeToBlack();
            yield return new WaitForSeconds(.5f);
            DisableDialogue();
            Hide();
        }

        private void FadeToBlack()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack(null);
        }

        private void DisableDialogue()
        {
            dialogueEncounter.SetActive(false);
        }

        /// <summary>
        /// Deactivating this GameObject also stops its coroutines, so Hide must stay the last step
        /// of HideCo.
        /// </summary>
        private void Hide()
        {
            this.gameObject.SetActive(false);
        }
    }
}
