/*
 * Fills the target's willpower to its maximum whenever a magic-item combat move starts. Each
 * Update drains queued combat-move-started events under this buff's own id, and the callback
 * checks the move's IsMagicItem flag before topping up. OnApply caches the target and stats, and
 * the callback does nothing until both exist.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class RecoverWillpowerToMax : BuffEffect
    {
        private const string UniqueId = "RecoverWillpowerOnMagic";

        private CharacterStats stats;
        private Entity buffTarget;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            this.buffTarget = buffTarget;
            stats = buffTarget.GetComponent<CharacterStats>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            switch (eventId)
            {
                case BuffEvent.Update:
                    // Uses the same draining pattern as the other magic-use buffs, with a separate
                    // id string.
                    Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.CombatMoveStarted, UniqueId, OnCombatMoveStarted);
                    break;
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
        void OnCombatMoveStarted(DorvinoEventArgs eventArgs)
        {
            if (stats == null || buffTarget == null)
                return;

            var args = (eventArgs as CombatMoveEventArgs);
            if (args.Settings.IsMagicItem)
            {
                // Recovers the difference to the maximum. For example, MaxWillpower 5 and
                // CurrentWillpower 2 recover 3.
                stats.RecoverWillpower(stats[Stat.MaxWillpower] - stats.CurrentWillpower);
            }
        }
    }
}
