/*
 * Each time the chosen combat move starts, scales the active move's Damager multiplier, adds a
 * flat bonus to its damage mods, and then has the move recalculate its attack values. CombatMoves
 * is cached in OnApply, and if it is missing the handler does nothing.
 */
namespace dorvino.code.game.buffs
{
    using UnityEngine;
    using dorvino.code.engine;
    using dorvino.code.game.combat;
    using dorvino.code.game.combat.datatypes;

    /// <summary>
    /// Modifies CombatMove damage
    /// </summary>
    [AddComponentMenu("Dorvino/Buffs/Buff - Modify CM Damage")]
    class ModifyCMDamage : BuffEffect
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;
        public float DamageMultiplier = 1f;
        public float DamageBonus = 10f;
        private Entity buffTarget;
        private CombatMoves cm;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            this.buffTarget = buffTarget;

            buffTarget.RegisterForEvents(OnEntityEvents);

            cm = buffTarget.GetComponent<CombatMoves>();
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            buffTarget.UnregisterFromEvents(OnEntityEvents);
        }

        private void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.CombatMoveStarted)
            {
                var castEventArgs = eventArgs as CombatMoveEventArgs;
                if (castEventArgs.Settings.Name == TargetCombatMove && cm)
                {
                    var damagerComponent = cm.ActiveCombatMove.GetComponent<Damager>();
                    var currentMultiplier = damagerComponent.DamageMods.DamageMultiplier;
                    // A multiplier of 0 is treated as unset and replaced; otherwise it is
                    // multiplied. With DamageMultiplier 1.5, 0 becomes 1.5 and 2 becomes 3.
                    damagerComponent.DamageMods.DamageMultiplier = currentMultiplier != 0 ? currentMultiplier * DamageMultiplier : DamageMultiplier;
                    // Added on every start of the move, e.g. +10 each time with the default.
                    damagerComponent.DamageMods.DamageBonus += DamageBonus;
                    // Called after both mods change so the attack uses the new values.
                    cm.ActiveCombatMove.RecalculateAttackValues();


                }
            }
        }
    }
}
