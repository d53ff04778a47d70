/*
 * Each Trigger check is an independent substring match on the first parameter, so one parameter
 * can start more than one coroutine. All three coroutines begin with the quest fade to black and
 * make their scene changes only after a delay, so the changes happen while the screen is dark.
 * Actors outside this object are found at the moment of the change by their registered dialogue
 * actor names.
 */
using System.Collections;
using System.Collections.Generic;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    /// <summary>
    /// Quest actor that can put out a fire, move Zaldezo to a spot, or make Masha and Morozko leave.
    /// </summary>
    public class MashaBehaviour : DorvinoBehaviour, ITriggeredActor
    {
       public GameObject fire;   

       public Transform zaldezoTeleportLocation;

       public Transform morozkoTeleportLocation;

       public GameObject normalDialogueEncoutner;

        public GameObject mashaNPC;


        public void Trigger(params string[] parameters)
        {
            if(parameters[0].Contains("extinguish"))
            {
                StartCoroutine(ExtinguishFire());
            }
            if(parameters[0].Contains("move_actors"))
            {
                StartCoroutine(MoveActors());
            }
            if(parameters[0].Contains("teleport"))
            {
                StartCoroutine(Teleport());
            }
        }

         IEnumerator ExtinguishFire()
        {
            FadeToBlack();

            yield return new WaitForSeconds(0.5f);

            // Only the fire object is switched off; nothing else changes.
            fire.SetActive(false);

            
        }
        
        IEnumerator MoveActors()
        {
            FadeToBlack();

            // The dialogue closes shortly after the fade starts; Zaldezo moves only after the screen
            // is fully dark.
            yield return new WaitForSeconds(0.1f);

            normalDialogueEncoutner.SetActive(false);

            // Together with the first wait, Zaldezo moves 0.6 seconds after the fade starts.
            yield return new WaitForSeconds(0.5f);
            
            // Only the position is copied; rotation and parent are kept.
            var zaldezoTrans = PixelCrushers.DialogueSystem.CharacterInfo.GetRegisteredActorTransform("Zaldezo");

            zaldezoTrans.position = zaldezoTeleportLocation.position;
        }

        IEnumerator Teleport()
        {
            FadeToBlack();

            yield return new WaitForSeconds(0.5f);

            // Masha's object is hidden first, then the whole parent of Morozko's registered
            // transform is deactivated.
            mashaNPC.SetActive(false);


            var morozkoTrans = PixelCrushers.DialogueSystem.CharacterInfo.GetRegisteredActorTransform("Morozko");
            morozkoTrans.parent.gameObject.SetActive(false);
        }

        void FadeToBlack()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack();
        }


    }
}
