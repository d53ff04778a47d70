/*
 * A whirlwind arc that ignores shields. It disarms instead of damaging any target with an enabled
 * DetachableBehaviour or an enabled, detachable ParryBehaviour; other targets take the normal arc
 * hit.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.combat.damagers
{
    internal class DMG_SickleWhirlwind : DMG_Arc
    {
        protected override void OnHit(Entity other, Vector2 direction)
        {
            // A disarm takes the place of the hit, so disarmed targets take no damage from this
            // pass.
            var detachableBehaviour = other.GetComponent<DetachableBehaviour>();
            if (detachableBehaviour && detachableBehaviour.enabled)
            {
                detachableBehaviour.Disarm();
                return;
            }

            var parryBehaviour = other.GetComponent<ParryBehaviour>();
            if (parryBehaviour && parryBehaviour.enabled && parryBehaviour.IsDetachable)
            {
                parryBehaviour.Disarm();
                return;
            }

            base.OnHit(other, direction);
        }

        protected override bool IgnoresShield()
        {
            return true;
        }
    }
}
