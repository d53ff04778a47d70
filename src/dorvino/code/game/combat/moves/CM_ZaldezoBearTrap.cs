using UnityEngine;
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.combat.moves
{
    class CM_ZaldezoBearTrap : CombatMoveScript
    {
        public float TrapDistanceFromZaldezo = 1;

        public override void OnDamagerPreConfig(GameObject damager)
        {
            base.OnDamagerPreConfig(damager);
            // Places the trap TrapDistanceFromZaldezo along the facing, before the damager is set up.
            damager.transform.position = sourceEntity.transform.position + (Vector3)movementData.Facing * TrapDistanceFromZaldezo;
        }
    }
}
