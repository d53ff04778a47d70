/*
 * Spread projectile whose hits depend on the target. Enemies only receive the on-hit buffs, while
 * other entities get damager and on-hit effects applied unless they are on the EnvironmentBox
 * layer. After each hit the effect lists are emptied and procedurally added effect components are
 * destroyed, and only the first hit posts a Hit result. The splash runs once, hides the collider
 * and shadow, plays the splash or hides the body, may spawn an on-hit damager and debuffs Zaldezo
 * nearby.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.enums;
using dorvino.code.game.utils;
using dorvino.code.game.buffs;

namespace dorvino.code.game.combat.damagers
{
    class DMG_LeshyProjectile_L3: DMG_SpreadBalisticProjectile
    {
        protected override void OnHit(Entity other, Vector2 direction)
        {
            if (other == null)
            {
                return;
            }

            DorvinoAudioHelper.TryPlaySoundWithID(OnHitSoundID, other.gameObject, true, true);
            // Enemies skip the damager effects entirely on this branch.
            if (other.HasTag("enemy"))
            {
                AddOnHitBuffs(other);
            }
            else
            {
                AddDamagerEffects();
                AddOnHitEffects();

                if (other.gameObject.layer != LayerMask.NameToLayer("EnvironmentBox"))
                {
                    foreach (var instancedDamagerEffect in damagerEffects)
                    {
                        instancedDamagerEffect.Apply(other, AttackData, direction, damageValues, this);
                    }
                }
            }

            // Cleared after every hit, so effects built for this hit are not applied again on the
            // next one.
            damagerEffects.Clear();
            foreach (var instancedEffectAddeedProcedurally in instancedDamagerEffects)
            {
                Destroy(instancedEffectAddeedProcedurally);
            }
            instancedDamagerEffects.Clear();
            
            // hitSomething limits the Hit event to one per projectile.
            if (!hitSomething)
            {
                hitSomething = true;
                PostDamagerEvent(AttackResult.Hit, other.Tags);
            }
        }

        protected override void TriggerSplash(bool disableSpawnOnGround = false, Entity hitTarget = null)
        {
            // Once the splash has started, further calls do nothing.
            if (isAnimatingSplash)
            {
                return;
            }

            if (projectileCollider != null)
            {
                projectileCollider.enabled = false;
            }
            ProjectileShadow.SetActive(false);

            if (HasSplash)
            {
                entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = SplashAnimation, Loop = false });
            }
            else
            {
                ProjectileBody.SetActive(false);
            }

            if (ShowSplashVFX && SplashVFX != null)
            {
                SplashVFX.Spawn(transform.position);
            }

            isAnimatingSplash = true;
            // Needs a hit target that is not an enemy; a null target spawns nothing.
            if (hitTarget && !hitTarget.HasTag("enemy"))
            {
                TrySpawnOnHitDamager();
            }

            if (OnHitEffect != null)
            {
                if (effectHits == null)
                {
                    effectHits = new Collider2D[10];
                }

                // Only the entity named "Zaldezo" inside the splash radius gets the debuff; at most
                // ten colliders are checked.
                var hitCount = Physics2D.OverlapCircleNonAlloc(transform.position, EffectCollisionRadius, effectHits, CollisionLayers);
                if (hitCount > 0)
                {
                    foreach (var otherCollider in effectHits)
                    {
                        if (!otherCollider) continue;

                        var other = otherCollider.GetComponent<Entity>();
                        if (other != null && other.EntityName == "Zaldezo")
                        {
                            var buffHolder = other.GetComponent<BuffHolder>();
                            buffHolder.AddBuff(OnHitEffect);
                        }
                    }
                }
            }

            // Spawned at the shadow's position unless the caller disables it.
            if (SpawnOnGround && !disableSpawnOnGround)
            {
                SpawnOnGround.Spawn(ProjectileShadow.transform.position);
            }
        }
    }
}
