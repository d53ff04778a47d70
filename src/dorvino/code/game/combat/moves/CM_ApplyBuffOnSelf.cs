/*
 * Adds Buff to the caster as soon as the move starts, with no animation event involved. The caster
 * must carry a BuffHolder.
 */
using UnityEngine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.combat.moves
{
    class CM_ApplyBuffOnSelf : CombatMoveScript
    {
        public Buff Buff;
        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            var buffHolder = sourceEntity.GetComponent<BuffHolder>();
            buffHolder.AddBuff(Buff);
        }
    }
}
