/*
 * When the boss's split projectile lands, it runs the usual splash steps and then spawns a
 * replacement body part where the projectile's shadow lies. The part type comes from a free slot
 * supplied by the source's OozeBossBehaviour. The new instance is stored back into that slot,
 * skinned for that type and given the buffs the boss reports for its body parts.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagers
{
    public class DMG_OozeBossSplitProjectile : DMG_BallisticProjectile
    {
        [Header("Ooze Boos Parts")]
        public GameObject HeadPart;

        public GameObject LimbPart;
        public GameObject SpikyPart;

        protected override void TriggerSplash(bool disableSpawnOnGround = false, Entity hitTarget = null)
        {
            // isAnimatingSplash makes the splash, and so the spawn, happen once per projectile.
            if (isAnimatingSplash)
                return;

            // Disabling the collider stops further hits while the splash plays.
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

            var bossBehaviour = AttackData.SourceEntity.GetComponent<OozeBossBehaviour>();

            //get target from pool
            var bossPart = bossBehaviour.GetAvailableBossPart();

            GameObject newPart = null;

            // All three head types share HeadPart and both arm types share LimbPart; any other
            // type leaves newPart null, so nothing is spawned or stored.
            switch (bossPart.BossPartType)
            {
                case BossPartType.BossPartTypeHead1:
                case BossPartType.BossPartTypeHead2:
                case BossPartType.BossPartTypeHead3:
                    // The shadow is inactive by now, but its transform still marks the ground
                    // point under the arc.
                    newPart = HeadPart.Spawn(ProjectileShadow.transform.position);
                    break;
                case BossPartType.BossPartTypeArm1:
                case BossPartType.BossPartTypeArm2:
                    newPart = LimbPart.Spawn(ProjectileShadow.transform.position);
                    break;
                case BossPartType.BossPartTypeSpiky:
                    newPart = SpikyPart.Spawn(ProjectileShadow.transform.position);
                    break;
            }

            if (newPart != null)
            {
                //fill up pool with this new instance
                bossPart.TargetEntity = newPart.GetComponent<Entity>();

                //set its skin
                var newPartBehaviour = newPart.GetComponent<OozeBossPartBehaviour>();
                newPartBehaviour.UpdateSkinForBodyPart(bossPart.BossPartType);

                //repopulate its buffs
                var bodyPartsBuffs = bossBehaviour.GetBodyPartsCurrentBuffs();
                var buffHolder = newPart.GetComponent<BuffHolder>();
                if (bodyPartsBuffs != null)
                {
                    // Each buff returned for the boss's body parts is added to the new part's
                    // BuffHolder; a null list adds none.
                    foreach (var buff in bodyPartsBuffs)
                    {
                        buffHolder.AddBuff(buff);
                    }
                }
            }
        }
    }
}
