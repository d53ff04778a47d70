/*
 * Combat move that adds no behaviour of its own; its end hook only passes straight through to the
 * base class.
 */
using UnityEngine;

namespace dorvino.code.game.combat.moves
{
    public class CM_LeshyHandSweepAttack_L3 : dorvino.code.game.combat.datatypes.CombatMoveScript
    {
        public CM_LeshyHandSweepAttack_L3()
        {
        }

        public override void OnCombatMoveEnd()
        {
            base.OnCombatMoveEnd();
        }
    }
}
