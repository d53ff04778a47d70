/*
 * Every frame, polls the persistent LeshyWasKilled event under this entity's key, and force-kills
 * the CharacterStats on this object when the event is handled.
 */
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;

public class TheyKilledLeshy : DorvinoBehaviour
{
    private CharacterStats charState;
    private string UniqueName = "TheyKilledLeshy";
    private DorvinoBusSystem.FrameEventCallback OnLeshyKilled_cb;

    private void Start()
    {
        // Replacing the default name with the entity id keys the persistent-event processing per
        // entity.
        UniqueName = EntityId.ToString();

        OnLeshyKilled_cb = OnLeshyKilled;
    }

    public override void GetReferences()
    {
        base.GetReferences();
        charState = GetComponent<CharacterStats>();
    }

    private void Update()
    {
        Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.LeshyWasKilled, UniqueName,OnLeshyKilled);
    }

    private void OnLeshyKilled(DorvinoEventArgs eventArgs)
    {
        if (charState)
        {
            charState.ForceKillEnemy();
        }
    }
}
