/*
 * Runs the end-of-game sequence for a spawn point. When the player spawns here, the player object
 * is hidden and the first prefab loader starts. Once gameplay starts, the player's controller is
 * disabled, EndGameDone is posted, the end_game menu opens and the remaining loaders load. The two
 * steps are linked only through playerEntity, so a gameplay start seen before any spawn does
 * nothing.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours {
    [RequireComponent(typeof(SpawnPoint))]
    public class EndgameWhenPlayerSpawns : DorvinoBehaviour
    {
        private Entity playerEntity;
        private bool endGameLoaded;

        public ConditionSwitchPrefabLoader[] prefabLoaders;

        private string UniqueName;

        public EndgameWhenPlayerSpawns() { 
        }

        public override void GetReferences()
        {
            // The instance ID gives each instance its own name when persistent events are
            // processed.
            UniqueName = "EndgameWhenSpawns" + GetInstanceID().ToString();
            endGameLoaded = false;
            base.GetReferences();
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.SpawnPointActivated) {
                OnSpawnPointActivated(eventArgs);
            }
        }

        public override void OnUpdate()
        {
            if (Globals.Instance) {
                // Checked on every update; when Globals.Instance is absent nothing is processed.
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.GameplayStart, UniqueName, OnGameplayStarted);
            }
            base.OnUpdate();
        }

        private void OnGameplayStarted(DorvinoEventArgs eventArgs)
        {
            if (playerEntity)
            {
                var playerController = playerEntity.GetComponent<PlayerController>();
                playerController.enabled = false;

                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.EndGameDone);

                DorvinoGame.Director.DoMenuFromGameplay(playerController, "end_game");
                if (!endGameLoaded) {
                    // Starts at 1 because loader 0 was already loaded on spawn; endGameLoaded
                    // limits this to one pass.
                    for (int i = 1; i < prefabLoaders.Length; i++) {
                        prefabLoaders[i].DemandLoad();
                    }
                    endGameLoaded = true;
                }
            }
        }

        private void OnSpawnPointActivated(DorvinoEventArgs eventArgs)
        {
            EntityRefEventArgs entityRefEventArgs = eventArgs as EntityRefEventArgs;
            playerEntity = entityRefEventArgs.entity;
            playerEntity.gameObject.SetActive(false);
            prefabLoaders[0].DemandLoad();
        }

    }
}
