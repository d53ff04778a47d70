/*
 * Makes this actor leave on "disappear". It waits half a second and spawns a disappear effect,
 * then waits another half second if the effect spawned. After that it disables the entity and
 * destroys its own object.
 */
using dorvino.code.engine;
using UnityEngine;
using System.Collections;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    class WeddingTzar : DorvinoComponent, ITriggeredActor
    {
        public GameObject DisappearVFX;

        IEnumerator GoAway()
        {
            yield return new WaitForSeconds(0.5f);

            if (DisappearVFX.SpawnAsVFX(transform) != null)
            {
                yield return new WaitForSeconds(0.5f);
            }

            var myEntity = GetComponent<Entity>();
            myEntity.DisableEntity();
            Destroy(transform.gameObject);
        }

        public void Trigger(params string[] parameters)
        {
            // A substring match, so any parameter containing "disappear" triggers it.
            if (parameters[0].Contains("disappear"))
            {
                StartCoroutine(GoAway());
            }
        }
    }
}
