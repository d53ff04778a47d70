/*
 * On landing, the projectile runs the shared splash steps once and spawns one LesserOoze at its
 * shadow's ground point. It places the new ooze under the same parent as the source ooze and
 * reports it through LesserOozePartSpawned.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagers
{
    public class DMG_OozeSplitProjectile : DMG_BallisticProjectile
    {
        [Header("Ooze Parts")]
        public GameObject LesserOoze;

        protected override void TriggerSplash(bool disableSpawnOnGround = false, Entity hitTarget = null)
        {
            // The flag set below keeps a second trigger from spawning another ooze.
            if (isAnimatingSplash)
                return;

            if (projectileCollider != null)
                projectileCollider.enabled = false;

            ProjectileShadow.SetActive(false);

            if (HasSplash)
            {
                entity.PostSelfEvent(DorvinoEvents.AnimationChanging,
                    new AnimationChangingEventArgs { AnimationName = SplashAnimation, Loop = false });
            }
            else
            {
                ProjectileBody.SetActive(false);
            }

            if (ShowSplashVFX && SplashVFX != null)
                SplashVFX.Spawn(transform.position);

            isAnimatingSplash = true;
            var sourceLesserOoze = AttackData.SourceEntity.GetComponent<LesserOozeBehaviour>();

            var spawnedOoze = LesserOoze.Spawn(ProjectileShadow.transform.position);
            // Sharing the source's parent keeps the new ooze in the same hierarchy as the ooze
            // that threw it.
            spawnedOoze.transform.parent = sourceLesserOoze.transform.parent;
            sourceLesserOoze.LesserOozePartSpawned(spawnedOoze.GetComponent<Entity>());
        }
    }
}
