/*
 * Kills its entity with 10000 pure damage when a player death event arrives. Each frame it polls
 * persistent PlayerDied events under its own unique name, passing a callback built once in Start.
 * When no Globals instance exists, the polling is skipped.
 */
using UnityEngine;

using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.ui;
using dorvino.code.game.utils;
using dorvino.code.game.combat;

namespace dorvino.code.game.behaviours
{
    public class KillOnPlayerDeath : DorvinoBehaviour
    {
        private DorvinoBusSystem.FrameEventCallback OnPlayerDeath_cb;
        private const string UniqueName = "KillOnPlayerDeath";

        private void Start()
        {
            OnPlayerDeath_cb = OnPlayerDeath;
        }

        private void Update()
        {
            if (Globals.Instance)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.PlayerDied, UniqueName, OnPlayerDeath_cb);
            }
        }

        private void OnPlayerDeath(DorvinoEventArgs args)
        {
            CombatRules.DealPureDamage(entity, 10000.0f, Vector2.zero, Vector2.zero, false, false, false, UniqueName);
        }
    }
}
