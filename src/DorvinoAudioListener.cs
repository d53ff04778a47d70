/*
 * Moves this object each LateUpdate onto the player entity, or onto the main camera while no
 * player is known. The player comes from the persistent new-player-spawned event polled in Update.
 */
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;
using UnityEngine;

public class DorvinoAudioListener : MonoBehaviour
{
    DorvinoBusSystem.FrameEventCallback OnNewPlayerSpawned_cb;
    Entity player;

    void Start()
    {
        // Cached once so that every poll passes the same delegate.
        OnNewPlayerSpawned_cb = OnNewPlayerSpawned;
    }
    void Update()
    {
        Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.NewPlayerSpawned, "dorvino_audio_listener", OnNewPlayerSpawned_cb);
    }

    void LateUpdate()
    {
        if (player != null)
            transform.position = player.transform.position;
        else
            transform.position = Camera.main.transform.position;
    }

    void OnNewPlayerSpawned(DorvinoEventArgs eventArgs)
    {
        player = (eventArgs as PlayerRefEventArgs).Player.Entity;
    }
}
