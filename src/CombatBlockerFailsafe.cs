/*
 * Polls once a second for the Dialogue System actor registered under actorToSync and caches its
 * GameObject once found. As soon as that actor is no longer active in the hierarchy, it
 * deactivates this object.
 */
using System.Collections;
using UnityEngine;

//disables this object once the synced actor is no longer active.
public class CombatBlockerFailsafe : MonoBehaviour
{
    public string actorToSync = string.Empty;
    public GameObject actor;

    private void OnEnable()
    {
        // Unity stops a GameObject's coroutines when it is deactivated, so the poll ends after
        // this object switches itself off and restarts from here on each re-enable.
        StartCoroutine(CheckState());
    }

    private IEnumerator CheckState()
    {
        while (true)
        {
            if (actor == null)
            {
                if (PixelCrushers.DialogueSystem.CharacterInfo.GetRegisteredActorTransform(actorToSync) != null)
                {
                    actor = PixelCrushers.DialogueSystem.CharacterInfo.GetRegisteredActorTransform(actorToSync).gameObject;
                }
            }

            if (actor != null && !actor.activeInHierarchy)
            {
                gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(1);
        }
    }
}
