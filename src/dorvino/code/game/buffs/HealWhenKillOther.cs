/*
 * On each HasKilledOther buff event, gives the wearer HealAmount health when a roll succeeds. The
 * health is delivered through a self-posted EntityHealthRegeneration event with a duration of 0.1.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;


namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Heal when killing others")]
    class HealWhenKillOther : BuffEffect
    {
        public float HealAmount = 10f;
        [Range(0f, 100f)]
        public float ChanceToHeal = 50f;
        
        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null,
            HitResultsEventArgs hitResults = null)
        {
            // ChanceToHeal is on a 0 to 100 scale, per its Range attribute, and is passed to
            // MathHelpers.Chance100. Kills with a failed roll heal nothing.
            if (BuffEvent.HasKilledOther == eventId && MathHelpers.Chance100(ChanceToHeal))
            {
                buffTarget.PostSelfEvent(DorvinoEvents.EntityHealthRegeneration, new HealthRegenerationEventArgs()
                {
                    HealthRegenerated = HealAmount,
                    Duration = 0.1f,
                });
            }

            base.OnBuffEvent(eventId, buffTarget, other, null);
        }
    }
}
