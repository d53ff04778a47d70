/*
 * Posts a single LevelGenerationCompleted to start the scene once content is ready. Each frame
 * until that is done, it waits for Globals.Content to exist and requests content loading only
 * once. When content reports loaded, it posts the event with an empty room list, fixed bounds and
 * the RecreatePlayerData choice. With ShowZaldezoUI set, it also turns every NewPlayerSpawned
 * event into a ShowZaldezoUI request that carries the player's controller.
 */
using System.Collections.Generic;
using dorvino.code.game.behaviours;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;

namespace dorvino.code.game.gameplay
{
    public class StaticSceneActivator : DorvinoSystem
    {
        public bool ShowZaldezoUI;
        /// <summary>
        /// Copied into the event as RecreatePlayerData; LevelRuntime restores saved player data
        /// only when it is true.
        /// </summary>
        public bool RecreateZaldezoFromSave = true; // has to be set to false for testing stats

        /// <summary>
        /// Both flags are reset in OnStart, so a restarted component posts the completion event
        /// again.
        /// </summary>
        private bool wasLevelGenMessageSent = false;
        private bool wasContentLoadRequested = false;

        protected override void OnStart()
        {
            wasLevelGenMessageSent = false;
            wasContentLoadRequested = false;
        }

        protected override void OnUpdate()
        {
            if (!wasLevelGenMessageSent)
            {
                // A null Content returns early from the whole OnUpdate, so NewPlayerSpawned events
                // are not processed on that frame either.
                if (Globals.Content == null)
                {
                    return;
                }

                if (!Globals.Content.IsContentLoaded())
                {
                    if (!wasContentLoadRequested)
                    {
                        // if content is not loaded, then call the function only once
                        // otherwise it will be called during many Updates
                        Globals.Instance.LoadContent();
                        wasContentLoadRequested = true;
                    }
                }
                else
                {
                    // The bounds are centred at the origin with a size of 500 by 500, which is
                    // ±250 on x and y.
                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.LevelGenerationCompleted,
                        new LevelGenerationCompletedEventArgs { SpawnedRooms = new List<SpawnedRoom>(), LevelBounds = new Bounds(Vector3.zero, new Vector3(500, 500, 0)), RecreatePlayerData = RecreateZaldezoFromSave});
                    wasLevelGenMessageSent = true;
                }
            }

            // The UI is requested per added player only when ShowZaldezoUI is set; otherwise
            // PlayerAdded events are left unread here.
            if (ShowZaldezoUI)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.NewPlayerSpawned, "world_scene", OnNewPlayerSpawned);
            }
        }

        private void OnNewPlayerSpawned(DorvinoEventArgs eventArgs)
        {
            var playerRefEvent = eventArgs as PlayerRefEventArgs;
            // The player's PlayerController is forwarded as is, without a null check.
            PlayerController pc = playerRefEvent.Player.GetComponent<PlayerController>();

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShowZaldezoUI, new UIRequestedEventArgs()
            {
                PlayerController = pc
            });
        }
    }
}
