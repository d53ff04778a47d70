/*
 * When a Player-tagged collider enters, finds an ITriggeredActor among the parent's children and
 * triggers it with the configured parameters.
 */
using UnityEngine;
using dorvino.code.game.behaviours.dialogue.actors;

public class TriggerActorOnTriggerEnter2D : MonoBehaviour
{
    public string[] parameters;

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag != "Player")
        {
            return;
        }

        ITriggeredActor originActor = transform.parent.GetComponentInChildren<ITriggeredActor>();
        originActor.Trigger(parameters);
    }
}
