/*
 * Breakable TNT obstacle that slides while its character state holds FocusedPushback and explodes
 * on contact or when hit. OnUpdate watches that state: entering it records the collider bounds and
 * starts per-frame overlap checks, and leaving it reports both the starting and final bounds for
 * grid updates. Explosion goes through OnHit, which deals pure damage once to every CharacterStats
 * in CollisionRadius except its own, then destroys the obstacle.
 */
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.map_generation;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;
using UnityEngine;
using Component = UnityEngine.Component;
using GameObject = UnityEngine.GameObject;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

namespace dorvino.code.game.behaviours
{
    class TNTBehaviour : ObstacleBreakable
    {
        public LayerMask TargetMask;
        public GameObject ExplosionVFX;
        public float CollisionRadius = 0.5f;
        public float TNTDamage = 100f;

        private CharacterState charState;
        private CharacterStats tntStats;
        
        private bool isSliding;
        private Bounds startingPositionBounds;
        private Collider2D[] hits;
        /// <summary>
        /// Set by the first OnHit that gets past the weapon check, so later hits or collisions do
        /// nothing.
        /// </summary>
        private bool triggerdDamager;

        public override void GetReferences()
        {
            base.GetReferences();
            this.charState = this.GetComponent<CharacterState>();
            this.tntStats = this.GetComponent<CharacterStats>();
            // Fixed buffer for the non-allocating overlap query; at most ten colliders are
            // reported per check.
            this.hits = new Collider2D[10];
            AddVFXAndPreload(this.ExplosionVFX);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Without a CharacterState the TNT never slides, though the base update above still
            // runs.
            if(this.charState == null)
            {
                return;
            }
            
            // Transitions happen only when the pushback state changes, so StartMoving and
            // StopMoving each run once per push.
            if(!isSliding && this.charState.HasActiveState(LifecycleState.FocusedPushback))
            {
                this.StartMoving();
            }
            else if(isSliding && !this.charState.HasActiveState(LifecycleState.FocusedPushback))
            {
                this.StopMoving();
            }

            if(isSliding)
            {
                CheckCollision();
            }
        }

        protected virtual void StartMoving()
        {
            isSliding = true;
            // Snapshot of where the collider was before moving; UpdatePathfindingGrid later
            // reports this area alongside the new one.
            startingPositionBounds = new Bounds(ObstacleCollider.bounds.center, ObstacleCollider.bounds.size);
        }

        protected virtual void StopMoving()
        {
            isSliding = false;
            UpdatePathfindingGrid();
        }

        private void CheckCollision()
        {
            int hitsCount = Physics2D.OverlapCircleNonAlloc(transform.position, CollisionRadius, hits, TargetMask);
            if(hitsCount == 0)
            {
                return;
            }

            // Any collider other than the TNT's own counts; a null args marks the detonation as a
            // collision rather than a weapon hit.
            foreach(Collider2D collider in hits)
            {
                if(collider != null && collider.transform != this.transform)
                {
                    OnHit(null);
                    return;
                }
            }
        }
        
        protected override void OnHit(HitResultsEventArgs args)
        {
            // Hits from secondary weapons are ignored and do not detonate.
            if (args != null && args.WeaponType == WeaponType.Secondary)
            {
                return;
            }
            if(this.triggerdDamager)
            {
                return;
            }
            this.triggerdDamager = true;
            
            // Uses the allocating query rather than the ten-entry buffer, so every target in the
            // radius is damaged.
            Collider2D[] hits = Physics2D.OverlapCircleAll(this.transform.position, CollisionRadius, TargetMask);
            foreach(var hit in hits)
            {
                CharacterStats targetStats = hit.GetComponent<CharacterStats>();
                if(targetStats != null && targetStats != this.tntStats)
                {
                    CombatRules.DealPureDamage(targetStats.Entity, this.TNTDamage, Vector2.zero, Vector2.zero, false, false, false, "TNT");
                }
            }

            DestroyObstacle();
        }

        private void UpdatePathfindingGrid()
        {
            // Posts one update for the area vacated and one for the area now occupied.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateGridForObject, new ObstacleColliderBoundsEventArgs { ColliderBounds = this.startingPositionBounds });
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateGridForObject, new ObstacleColliderBoundsEventArgs { ColliderBounds = this.ObstacleCollider.bounds });
        }
    }
}
