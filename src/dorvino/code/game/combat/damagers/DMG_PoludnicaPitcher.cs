/*
 * A ballistic pitcher that counts as airborne above one unit of body height and flies to its
 * target, or at least two units.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagers
{
    public class DMG_PoludnicaPitcher : DMG_BallisticProjectile
    {
        protected override bool IsInAir()
        {
            return ProjectileBody.transform.localPosition.y > 1f;
        }

        protected override float GetProjectileMaxDistance()
        {
            var distanceToTarget = 0f;
            if (AttackData.MoveTarget != null)
                distanceToTarget = Vector2.Distance(transform.position, AttackData.MoveTarget.position);

            // E.g. a target 5 away gives 5, and one 1 away gives 2.
            return Mathf.Max(2f, distanceToTarget);
        }
    }
}
