/*
 * Heals the characters around the wearer once, at the moment the buff is applied. OnApply gathers
 * the colliders within EffectRadius on CollisionLayer. It keeps those that have CharacterStats and
 * are not the wearer, and can also filter them by EnemyTags. Each kept entity is sent a health
 * regeneration event sized from its own MaxWillpower, and every VFX prefab is then spawned on it.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using DG.Tweening;
using dorvino.code.game.components;

namespace dorvino.code.game.buffs
{
    class HealEnemies : BuffEffect
    {
        public float EffectRadius = 5f;
        public bool UseTagsToGetEnemy;
        public TagList EnemyTags;
        
        public LayerMask CollisionLayer;
        
        [Range(0f, 1f)]
        public float HealthRegenerationPercent = 0.1f;
        public float HealthRegenerationRate = 0.5f;

        public List<GameObject> VFX;
        
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            Collider2D[] collider2Ds = Physics2D.OverlapCircleAll(buffTarget.transform.position, EffectRadius,
                CollisionLayer);

            if (collider2Ds.Length > 0)
            {
                foreach (Collider2D collider in collider2Ds)
                {
                    Entity entity = collider.GetComponent<Entity>();
                    CharacterStats stats = collider.GetComponent<CharacterStats>();
                    
                    // Colliders without CharacterStats are skipped. The wearer is excluded even
                    // when it lies inside the circle.
                    if (entity != buffTarget && stats)
                    {
                        // This filter applies only when UseTagsToGetEnemy is set. In that case an
                        // entity needs at least one tag from EnemyTags.
                        if (UseTagsToGetEnemy && entity.Tags.HasAny(EnemyTags) == false)
                        {
                            continue;
                        }
                        
                        // Example: MaxWillpower 200 with HealthRegenerationPercent 0.1 regenerates
                        // 20. HealthRegenerationRate is sent as the event's Duration.
                        float maxEffectValue = stats[Stat.MaxWillpower] * HealthRegenerationPercent;
                        entity.PostSelfEvent(DorvinoEvents.EntityHealthRegeneration, new HealthRegenerationEventArgs()
                        {
                            HealthRegenerated = maxEffectValue,
                            Duration = HealthRegenerationRate,
                        });
                        foreach (GameObject vfx in VFX)
                        {
                            vfx.Spawn(entity.transform);
                        }
                    }
                }
            }
        }
    }
}
