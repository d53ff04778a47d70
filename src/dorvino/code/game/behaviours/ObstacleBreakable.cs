/*
 * Makes an object breakable by one chosen weapon. A hit from that weapon that deals positive
 * damage force-kills its CharacterStats. On the Destroyed event it spawns every registered VFX at
 * its position, posts its collider bounds with UpdateGridForObject, and recycles the GameObject.
 * Subclasses can override OnHit and DestroyObstacle and can register more VFX through
 * AddVFXAndPreload.
 */
using UnityEngine;
using System.Collections.Generic;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using dorvino.code.engine;

namespace dorvino.code.game.behaviours
{
    public class ObstacleBreakable : DorvinoBehaviour
    {
        public GameObject VFX; // VFX to spawn when destroyed
        public WeaponUsed WeaponVulnerability; // Specific weapon that can destroy this obstacle

        private List<GameObject> vfxs;
        private CharacterStats stats;
        protected Collider2D ObstacleCollider;

        public override void GetReferences()
        {
            base.GetReferences();

            ObstacleCollider = GetComponent<Collider2D>();
            stats = GetComponent<CharacterStats>();

            AddVFXAndPreload(VFX);
        }

        /// <summary>
        /// Each added effect gets CreatePool(3) called on it, so it is prepared before
        /// DestroyObstacle spawns it.
        /// </summary>
        protected void AddVFXAndPreload(GameObject vfx)
        {
            if (vfxs == null)
            {
                vfxs = new List<GameObject>();
            }

            vfxs.Add(vfx);

            vfx.CreatePool(3);
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if (eventId == DorvinoEvents.Hit)
            {
                OnHit(eventArgs as HitResultsEventArgs);
            }

            if (eventId == DorvinoEvents.Destroyed)
            {
                DestroyObstacle();
            }
        }

        protected virtual void DestroyObstacle()
        {
            if (vfxs != null)
            {
                foreach (var vfx in vfxs)
                {
                    vfx.Spawn(transform.position);
                }
            }

            // The collider bounds are read and posted before Recycle, while the object still sits
            // at its place in the world.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateGridForObject, new ObstacleColliderBoundsEventArgs{ColliderBounds = ObstacleCollider.bounds});
            gameObject.Recycle();
        }

        protected virtual void OnHit(HitResultsEventArgs args)
        {
            // With Unspecified, OnHit never breaks the obstacle.
            if (WeaponVulnerability == WeaponUsed.Unspecified)
            {
                return;
            }


            // All three conditions must hold. Example: a hit with the right weapon that deals 0
            // damage does not break it, and neither does a hit from another weapon, whatever its
            // damage.
            if (args.DamageGiven > 0 && stats && args.WeaponUsed == WeaponVulnerability)
            {
                stats.ForceKillEnemy();
            }
        }
    }
}
