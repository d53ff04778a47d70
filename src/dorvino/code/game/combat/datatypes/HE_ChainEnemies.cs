/*
 * A hammer extension that chains the hammer from one enemy to the next. Each hit on an entity in
 * the Enemy layer is recorded. While fewer than MaxChainLength enemies have been hit, the hammer
 * is retargeted at a live enemy in range that this chain has not hit yet. When no such enemy is
 * found among the search results, the hammer resumes its normal flight.
 */
using System.Linq;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.damagers;

namespace dorvino.code.game.combat.datatypes
{
    [CreateAssetMenu(menuName = "Dorvino/Crafting/HammerExtensions/ChainEnemies")]
    public class HE_ChainEnemies : HammerExtension
    {
        public float NextTargetSearchRange;
        public float MaxChainLength;
        
        private RaycastHit2D[] hits;

        public override void OnInit(DMG_FlyingHammer hammer)
        {
            // The chain memory is cleared for each hammer at init, so every throw starts a new
            // chain.
            hammer.ExtensionsData.ChainHitMemory.Clear();
        }

        public override void OnHammerHit(DMG_FlyingHammer hammer, Entity other, Vector2 direction)
        {
            base.OnHammerHit(hammer, other, direction);
            
            // Hits on entities outside the Enemy layer neither extend the chain nor retarget the
            // hammer.
            if (other.gameObject.layer != LayerMask.NameToLayer("Enemy"))
            {
                return;
            }

            hammer.ExtensionsData.ChainHitMemory.Add(other);
            // With MaxChainLength set to 3, the third enemy hit fills the chain and the method
            // returns, so no new target is chosen.
            if (hammer.ExtensionsData.ChainHitMemory.Count >= MaxChainLength)
            {
                return;
            }

            // This searches Enemy-layer colliders around the hammer within NextTargetSearchRange.
            // When nothing is found, the method returns without calling CarryOnFromTarget, unlike
            // the case where no candidate qualifies.
            var potentialTargets = utils.DorvinoPhysics.GetAllEnemies(hammer.transform, NextTargetSearchRange, 1 << LayerMask.NameToLayer("Enemy"), out var count);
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

                Entity e = otherCollider.GetComponent<Entity>();
                if (e == null)
                {
                    continue;
                }

                if (e.IsDead)
                {
                    continue;
                }

                if (hammer.ExtensionsData.ChainHitMemory.Contains(e))
                {
                    continue;
                }

                // The first usable collider in the search order wins; the candidates are not
                // sorted by distance here.
                bestTarget = e;
                break;
            }

            if (bestTarget != null)
            {
                hammer.State.SetObjective(bestTarget.transform, hammer.BaseSpeed, hammer.DefaultOutgoingSpeed, HammerObjectivesPriority);
            }
            else
            {
                hammer.CarryOnFromTarget();
            }
        }
    }
}
