/*
 * Any trigger makes this actor vanish. It disables the nearby interaction prompt and its own
 * colliders, spawns a disappear effect, waits half a second, then deactivates its object.
 */
using System.Collections;
using UnityEngine;

using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    public class Vedmak : DorvinoBehaviour, ITriggeredActor
    {
        public GameObject DissapearVFX;

        public void Trigger(params string[] parameters)
        {
            StartCoroutine(PuffOut());
        }

        IEnumerator PuffOut()
        {
            // Passing true includes inactive children in the search; a missing prompt throws on
            // the next line.
            InteractionPrompt interaction = transform.parent.GetComponentInChildren<InteractionPrompt>(true);
            interaction.enabled = false;
            entity.CollidersEnable(false);

            DissapearVFX.SpawnAsVFX(transform);
            yield return new WaitForSeconds(0.5f);

            gameObject.SetActive(false);
        }
    }
}
