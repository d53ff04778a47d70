/*
 * When the buff's owner kills another entity with a melee hit, and that entity is tagged enemy,
 * BuffToAdd is added to the owner's BuffHolder for BuffDuration. Every event is then passed on to
 * the base class.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Apply buff")]
    class ApplyBuffOnMeleeKill : BuffEffect
    {
        public Buff BuffToAdd;
        public float BuffDuration = 3f;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if(eventId == BuffEvent.HasKilledOther)
                {
                // Kills without hit results, non-melee kills and kills of entities without the
                // enemy tag add nothing.
                if(hitResults != null && hitResults.IsMelee
                    && other && other.HasTag("enemy"))
                {
                    var buffHolder = buffTarget.GetComponent<BuffHolder>();
                    if (buffHolder)
                    {
                        buffHolder.AddBuff(BuffToAdd, null, BuffDuration);
                    }
                }
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
