/*
 * Heals the wearer each time it hits an entity tagged "enemy", by posting an
 * EntityHealthRegeneration event to itself with a 0.1 duration. The amount is either the fixed
 * Amount or Percentage of the wearer's MaxWillpower, depending on UsePercentageOfHealth.
 */
using UnityEngine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using Object = UnityEngine.Object;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Heal when hitting others")]
    class HealWhenHittingOthers : BuffEffect
    {
        public bool UsePercentageOfHealth;
        public float Amount = 2f;
        
        [Range(0f, 1f)]
        public float Percentage = 0.25f;
        
        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null,
            HitResultsEventArgs hitResults = null)
        {
            // Hits on untagged entities heal nothing, and neither does an event with no other
            // entity.
            if (BuffEvent.HasHitOther == eventId
                && other != null && other.HasTag("enemy"))
            {
                float healAmount = 0f;
                if (UsePercentageOfHealth)
                {
                    CharacterStats stats = buffTarget.GetComponent<CharacterStats>();
                    // Example: MaxWillpower 80 with Percentage 0.25 heals 20. This path needs
                    // CharacterStats on the wearer.
                    healAmount= stats[Stat.MaxWillpower] * Percentage;
                }
                else
                {
                    healAmount = Amount;
                }
                
                buffTarget.PostSelfEvent(DorvinoEvents.EntityHealthRegeneration, new HealthRegenerationEventArgs()
                {
                    HealthRegenerated = healAmount,
                    Duration = 0.1f,
                });
            }

            base.OnBuffEvent(eventId, buffTarget, other, null);
        }
    }
}
