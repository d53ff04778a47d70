/*
 * Dialogue actor that answers a first parameter containing "vampire_passout" by starting the
 * Passout coroutine, which waits half a second. FadeToBlack runs the shared quest fade-to-black
 * camera transition.
 */
using System.Collections;
using System.Collections.Generic;
using dorvino.code.engine;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class OldManBehaviour : DorvinoBehaviour, ITriggeredActor
    {
       
        public void Trigger(params string[] parameters)
        {
            if(parameters[0].Contains("vampire_passout"))
            {
                StartCoroutine(Passout());
            }
        }

        IEnumerator Passout()
        {
            yield return new WaitForSeconds(0.5f);

            
        }
        void FadeToBlack()
        {
            Globals.Instance.CameraTransitions.QuestFadeToBlack();
        }


    }
}
