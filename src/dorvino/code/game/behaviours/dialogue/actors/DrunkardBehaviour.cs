/*
 * Makes the drunkard pass out when a dialogue trigger contains "passout". The faint animation
 * becomes the playback's non-looping default and is re-initialized, and 0.1 seconds later the
 * dialogue encounter is turned off.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;
using System.Collections;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using dorvino.code.game.narrative;
using dorvino.code.game.behaviours.dialogue;
using PixelCrushers.DialogueSystem;
using dorvino.code.game.behaviours.dialogue.triggers;


namespace dorvino.code.game.behaviours.dialogue.actors
{
    //This behaviour needs the Entity component (Triggered Actor)
    public class DrunkardBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        public GameObject dialogueEncounter;  // Set in Inspector

        /// <summary>
        /// This playback's default animation is replaced by Passout, so it must be assigned.
        /// </summary>
        public AnimationPlayback anim;  // Set in Inspector
        public float waitPostFaint = 2.5f; // Set in Inspector
        public string faintAnim = "faint"; // Set in Inspector
        public string sleepingAnim = "sleeping"; // Set in Inspector

        public void Trigger(params string[] parameters)
        {

            // This is a substring match, and any other trigger is ignored.
            if (parameters[0].Contains("passout"))
            {
                StartCoroutine(Passout());
            }
        }

        private IEnumerator Passout()
        {
            this.anim.defaultAnimationName = faintAnim;
            this.anim.DefaultLoop = false;
            this.anim.Initialize();
            yield return new WaitForSeconds(0.1f);
            dialogueEncounter.SetActive(false);
        }

        private void FadeToBlack()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack(null);
        }

    }
}
