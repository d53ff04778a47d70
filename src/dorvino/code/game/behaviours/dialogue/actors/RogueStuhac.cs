/*
 * Any Trigger call, whatever its parameters, hides the dialogue, turns off the entity's colliders,
 * spawns the disappear effect at this transform, waits half a second, then disables the entity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class RogueStuhac : DorvinoBehaviour, ITriggeredActor
    {
        public GameObject DissapearVFX;

        public void Trigger(params string[] parameters)
        {
            StartCoroutine(PuffOut());
        }

        IEnumerator PuffOut()
        {
            var dialogue = GetComponentInChildren<DialogueEncounter>(true);
            dialogue.gameObject.SetActive(false);
            entity.CollidersEnable(false);
            DissapearVFX.SpawnAsVFX(transform);
            yield return new WaitForSeconds(0.5f);

            entity.DisableEntity();
        }


    }
}
