/*
 * Makes the holder lose gold when an entity hits it: on WasHit with a non-null attacker it rolls
 * ChanceToDrop on a 0 to 100 scale and subtracts a random amount through ChangeGold; no pickup is
 * spawned.
 */
using dorvino.code.engine;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Drop gold on hit")]
    class DropGoldOnHit : BuffEffect
    {
        public int MinGoldAmount = 1;
        public int MaxGoldAmount = 10;

        [Range(0f, 100f)]
        public float ChanceToDrop = 10;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (eventId == BuffEvent.WasHit && other)
            {
                if (MathHelpers.Chance100(ChanceToDrop))
                {
                    // Unity's integer Random.Range excludes the maximum, so the defaults give 1 to
                    // 9.
                    var goldAmount = UnityEngine.Random.Range(MinGoldAmount, MaxGoldAmount);
                    Globals.Instance.GameActions.ChangeGold(buffTarget, -goldAmount);
                }          
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }

    }
}
