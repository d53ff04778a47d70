/*
 * A thrown satchel that deals no contact damage: when its body drops below its root, it plays a
 * death animation once and gives a buff to the closest enemy within Radius on CollisionLayer.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagers
{
    public class DMG_NighingaleSatchel : DMG_BallisticProjectile
    {
        public Buff BuffToBeApplied;
        public float Radius = 0.5f;
        public LayerMask CollisionLayer;
        private bool isDuringSplash;

        /// <summary>
        /// Contact hits are ignored, so the buff from the landing is the only effect.
        /// </summary>
        protected override void OnHit(Entity other, Vector2 direction)
        {
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // A negative local height of the body means it has come down past the ground line.
            if (ProjectileBody.transform.localPosition.y < 0)
            {
                TriggerSplash();
            }
        }

        protected override float GetProjectileMaxDistance()
        {
            var distanceToTarget = 0f;
            if (AttackData.MoveTarget != null)
                distanceToTarget = Vector2.Distance(transform.position, AttackData.MoveTarget.position);

            // Flight distance is the distance to the move target but at least 2, e.g. 1.2 gives 2;
            // with no target it is 2.
            return Mathf.Max(2f, distanceToTarget);
        }

        protected override Vector3 GetColliderCenter()
        {
            // The center sits halfway up the body's current height above the root.
            return transform.position + new Vector3(0, ProjectileBody.transform.localPosition.y / 2, 0);
        }

        protected override bool IsInAir()
        {
            return ProjectileBody.transform.localPosition.y > 1f;
        }

        protected override void TriggerSplash(bool disableSpawnOnGround = false, Entity hitTarget = null)
        {
            // Later updates also find the body below ground, so this flag makes the splash happen
            // only once; the base splash is not run.
            if (isDuringSplash)
                return;

            isDuringSplash = true;

            entity.PostSelfEvent(DorvinoEvents.AnimationChanging,
                new AnimationChangingEventArgs { AnimationName = "death", Loop = false });
            TryApplyBuff();
        }

        private void TryApplyBuff()
        {
            var closestEnemy = DorvinoPhysics.GetClosestEnemy(this.transform, Radius, CollisionLayer);
            // The buff is added only when both an enemy and a buff are set.
            if (closestEnemy && BuffToBeApplied)
            {
                var buffHolder = closestEnemy.GetComponent<BuffHolder>();
                buffHolder.AddBuff(BuffToBeApplied);
            }
        }
    }
}
