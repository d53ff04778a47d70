/*
 * When triggered with a first parameter containing "teleport", fades the camera to black, waits
 * half a second so the fade hides the change, and then deactivates the npc object through
 * DisableActor.
 */
using PixelCrushers.DialogueSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class PriestDialogueBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        public GameObject npc;

        public void Trigger(params string[] parameters)
        {
            if(parameters[0].Contains("teleport"))
            {
                StartCoroutine(Teleport());
            }
        }

        IEnumerator Teleport()
        {
            FadeToBlack();

            yield return new WaitForSeconds(0.5f);

            DisableActor();

        }
        void FadeToBlack()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack();
        }

        void DisableActor()
        {
            npc.SetActive(false);
        }


    }
}
