/*
 * On any dialogue trigger, disables the interaction prompt and spawns the vanish VFX on each
 * drunkard, then deactivates them all half a second later.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class GhostDrunkardsBehaviour : DorvinoBehaviour, ITriggeredActor
    {
        public GameObject[] drunkards; // Set in Inspector
        public GameObject DissapearVFX;
        public InteractionPrompt interaction;


        public void Trigger(params string[] parameters)
        {
            StartCoroutine(PuffOut());

        }

        private IEnumerator PuffOut()
        {
            // The prompt is turned off first so it cannot be used again during the half-second
            // wait.
            interaction.enabled = false;
            foreach (var drunkard in drunkards)
            {
                DissapearVFX.SpawnAsVFX(drunkard.transform, false);
            }
            yield return new WaitForSeconds(.5f);
            foreach (var drunkard in drunkards)
            {
                drunkard.SetActive(false);
            }
        }
    }
}
