/*
 * Restores the target's stamina each time an ItemConsumed event is drained during Update. The buff
 * either adds StaminaRestored or, when FullRecovery is set, refills to MaxStamina. OnApply caches
 * the target and its stats, and the callback does nothing until both are present.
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
    [AddComponentMenu("Dorvino/Buffs/Buff - Recover stamina when using magic")]
    class RecoverStaminaOnMagicUsed : BuffEffect
    {
        public float StaminaRestored = 10f;
        public bool FullRecovery = false;

        private const string UniqueId = "RecoverStaminaOnMagicUsed";


        private CharacterStats stats;
        /// <summary>
        /// Only used to check that OnApply has run.
        /// </summary>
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
                    // Pending events of id ItemConsumed are drained under this effect's id once per
                    // Update. No magic-item flag is checked on them.
                    Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ItemConsumed, UniqueId, OnMagicItemConsumed);
                    break;
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
        void OnMagicItemConsumed(DorvinoEventArgs eventArgs)
        {
            if (stats == null || buffTarget == null)
                return;

            if (FullRecovery)
                stats.RecoverStamina(stats[Stat.MaxStamina] - stats.CurrentStamina);
            else
                stats.RecoverStamina(StaminaRestored);
        }
        
    }
}
