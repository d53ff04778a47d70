/*
 * Adds a secret-type minimap icon to this object when a RevealSecretRoomEntrances event is posted.
 * Each frame it polls that persistent event on the global bus, using the instance id as its unique
 * name so each revealer is told apart. Start must run first so that the name and the callback
 * exist.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.enums;
using dorvino.code.game.utils;
using dorvino.code.game.map_generation;
namespace dorvino.code.game.behaviours
{
    class SecretEntranceRevealer : DorvinoBehaviour
    {
        private DorvinoBusSystem.FrameEventCallback OnRevealEntrance_cb;
        string UniqueName = string.Empty;

        private void Start()
        {
            UniqueName = GetInstanceID().ToString();
            OnRevealEntrance_cb = new DorvinoBusSystem.FrameEventCallback(EnableMinimapIcon);
        }
        private void Update()
        {
            if (Globals.Instance != null)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.RevealSecretRoomEntrances, UniqueName, OnRevealEntrance_cb);
            }
        }
        private void EnableMinimapIcon(DorvinoEventArgs eventArgs)
        {
            // Each call adds a new MinimapIconMarker component.
            MinimapIconMarker markerComponent = this.gameObject.AddComponent<MinimapIconMarker>();
            markerComponent.MinimapIcon = MinimapIconType.Secret;
        }
    }
}
