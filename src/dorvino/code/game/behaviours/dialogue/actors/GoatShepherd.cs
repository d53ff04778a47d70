/*
 * On any dialogue trigger, fades to black and after half a second moves the goat priest to
 * goatFreePosition. The priest is found through the Dialogue System's registered actor with ID
 * goatPriestID.
 */
using UnityEngine;
using System.Collections;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using dorvino.code.engine;
using PixelCrushers.DialogueSystem;
using System.Collections.Generic;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class GoatShepherd : DorvinoBehaviour, ITriggeredActor
    {
        public Transform goatFreePosition;
        public string goatPriestID = "GoatPriest";

        public void Trigger(params string[] parameters)
        {
            StartCoroutine(Teleport());
        }

        private IEnumerator Teleport()
        {
            FadeToBlack();
            yield return new WaitForSeconds(.5f);
            TeleportGoat();
        }

        private void FadeToBlack()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack(null);
        }

        /// <summary>
        /// The context menu entry lets the teleport run from the Inspector without the fade.
        /// </summary>
        [ContextMenu("Test Teleport")]
        private void TeleportGoat()
        {
            Transform goatTransform = PixelCrushers.DialogueSystem.CharacterInfo.GetRegisteredActorTransform(goatPriestID);
            // The actor's parent is moved, not the actor transform itself.
            goatTransform.parent.position = goatFreePosition.position;
            // The true argument includes inactive children when looking up the IsometricObject to
            // enable.
            goatTransform.GetComponentInChildren<IsometricObject>(true).enabled = true;
        }
    }
}
