/*
 * On each melee hit reported by the buffed entity, deals an extra DamageBonus of pure damage to
 * the struck entity. Ranged hits and other buff events only reach the base handler.
 */
namespace dorvino.code.game.buffs
{
    using UnityEngine;
    using dorvino.code.engine;
    using dorvino.code.game.combat;

    [AddComponentMenu("Dorvino/Buffs/Buff - Melee Damage Increase")]
    class MeleeDamageIncrease : BuffEffect
    {
        public float DamageBonus = 10f;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResult = null)
        {
            if (eventId ==  BuffEvent.HasHitOther)
            {
                if (hitResult != null && hitResult.IsMelee)
                {
                     CombatRules.DealPureDamage(other, DamageBonus, default, default, false, false, true, this.Id);
                }
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
