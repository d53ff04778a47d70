/*
 * A hammer extension that, when the hammer is called, redirects it toward a live enemy within
 * NextTargetSearchRange that the hammer's collision memory does not already hold. The first
 * eligible collider in the search result is taken. Bad luck is charged only when such a target is
 * found.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.datatypes
{
    [CreateAssetMenu(menuName = "Dorvino/Crafting/HammerExtensions/FlyToNearestOnCall")]
    public class HE_FlyToNearestOnCall : HammerExtension
    {
        public float NextTargetSearchRange;
        private RaycastHit2D[] hits;

        public override void OnHammerCall(DMG_FlyingHammer hammer)
        {
            var potentialTargets = DorvinoPhysics.GetAllEnemies(hammer.transform, NextTargetSearchRange, 1 << LayerMask.NameToLayer("Enemy"), out var count);
            if (count == 0)
            {
                return;
            }
            
            Entity bestTarget = null;
            foreach (Collider2D otherCollider in potentialTargets)
            {
                if (otherCollider == null)
                {
                    continue;
                }

                var e = otherCollider.GetComponent<Entity>();
                if (e == null || e.IsDead)
                {
                    continue;
                }

                // Entities that CollisionHitMemory still remembers are skipped, so the hammer is
                // not sent back to one of them.
                if (hammer.CollisionHitMemory.IsRemembered(e))
                {
                    continue;
                }

                bestTarget = e;
                break;
            }

            if (bestTarget != null)
            {
                PayBadLuckCost(hammer);
                // The objective uses HammerObjectivesPriority, so a higher-priority objective set
                // on the same HammerState before its next Update keeps precedence.
                hammer.State.SetObjective(bestTarget.transform, hammer.BaseSpeed, hammer.DefaultOutgoingSpeed, HammerObjectivesPriority);
            }
        }
    }
}
