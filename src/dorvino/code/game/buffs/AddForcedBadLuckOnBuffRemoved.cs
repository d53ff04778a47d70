/*
 * Does nothing while active; when the buff is removed it raises the target's bad luck by Amount
 * through ForceIncreaseBadLuck.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Force BadLuck On Buff Removed")]
    class AddForcedBadLuckOnBuffRemoved : BuffEffect
    {
        public float Amount;

        public override void OnRemoved(Entity buffTarget)
        {
            var stats = buffTarget.GetComponent<CharacterStats>();
            stats.ForceIncreaseBadLuck(Amount);
        }
    }
}
