/*
 * Gives the holder a chance to become enraged when struck: on each WasHit event it rolls
 * ChanceForRage through MathHelpers.Chance01 and, on success, adds EnragedBuff through the
 * BuffHolder cached when this effect is applied.
 */
using System;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.utils;

[AddComponentMenu("Dorvino/Buffs/Buff - Status Effect Persistent Event")]
class EnrageZaldezoOnHit : BuffEffect
{
    public Buff EnragedBuff;
    private BuffHolder bh;

    [Range(0f, 1f)]
    public float ChanceForRage = 0.1f;

    public override void OnApply(Entity buffTarget, float buffDuration)
    {
        base.OnApply(buffTarget, buffDuration);
        bh = buffTarget.GetComponent<BuffHolder>();
    }

    public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
    {
        if (eventId == BuffEvent.WasHit)
        {
            if (MathHelpers.Chance01(ChanceForRage))
            {
                bh.AddBuff(EnragedBuff);
            }
        }
    }

}
