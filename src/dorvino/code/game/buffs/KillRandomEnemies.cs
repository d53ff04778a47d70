/*
 * Picks one collider at random within EffectRadius of the target on CollisionLayer, spawns the VFX
 * there and deals pure damage equal to that collider's MaxWillpower stat. With no colliders in
 * range, only the base OnApply runs.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Kill Random Enemies")]
    class KillRandomEnemies : BuffEffect
    {
        public GameObject VFX;
        public LayerMask CollisionLayer;
        public float EffectRadius = 30f;
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            Collider2D[] nearbyEntities = Physics2D.OverlapCircleAll(buffTarget.transform.position, this.EffectRadius, this.CollisionLayer);
            if (nearbyEntities.Length > 0)
            {
                // The integer Range excludes its upper bound, so with 4 hits the index is 0 to 3.
                int rng = UnityEngine.Random.Range(0, nearbyEntities.Length);
                Collider2D collider = nearbyEntities[rng];
                // Entity and CharacterStats are looked up on the collider's own GameObject.
                Entity entityComponent = collider.GetComponent<Entity>();
                CharacterStats characterStats = collider.GetComponent<CharacterStats>();
                VFX.Spawn(collider.transform.position);
                CombatRules.DealPureDamage(entityComponent, characterStats[Stat.MaxWillpower], default, default, false, false, false, this.Id);
            }

            base.OnApply(buffTarget, buffDuration);
        }
    }
}
