/*
 * When triggered with a first parameter containing "teleport", fades the camera to black, waits
 * half a second so the fade hides the change, then deactivates the npc object.
 */
using PixelCrushers.DialogueSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class KidBehaviour : DorvinoBehaviour, ITriggeredActor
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

            npc.SetActive(false);
        }
        void FadeToBlack()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack();
        }


    }
}
