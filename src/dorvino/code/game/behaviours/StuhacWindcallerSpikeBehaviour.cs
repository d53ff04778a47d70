/*
 * Drives a spike's lifecycle from its own animation events. At the AppearAnim "Peak" it spawns a
 * circular damager and enables its collider as a pathfinding obstacle. When the appear animation
 * completes it switches to IdleAnim, and when DeathAnim starts it withdraws the obstacle. Each
 * obstacle change posts a persistent UpdateGridForObject event carrying the collider's bounds, so
 * the grid around the spike is refreshed. The collider fetched in GetReferences must exist before
 * these events arrive.
 */
namespace dorvino.code.game.behaviours
{
    using combat;
    using engine;
    using UnityEngine;
    using game.combat.datatypes;
    using game.utils;

    public class StuhacWindcallerSpikeBehaviour : DorvinoBehaviour
    {
        public string AppearAnim = "appear";
        public string IdleAnim = "idle";
        public string DeathAnim = "death";

        public LayerMask TargetLayer;

        private Collider2D obstacleCollider;
        public override void GetReferences()
        {
            base.GetReferences();
            // AddAsObstacle, RemoveAsObstacle and UpdatePathfinding all use this collider without
            // a check.
            obstacleCollider = GetComponent<Collider2D>();
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.AnimationEvent)
            {
                var animEvent = eventArgs as AnimationEventArgs;
                if (animEvent.AnimationName == AppearAnim && animEvent.AnimationEvent == "Peak")
                {
                    SpawnDamager();
                    AddAsObstacle();
                }
                else if (animEvent.AnimationName == AppearAnim && animEvent.AnimationEvent == "Complete")
                {
                    DorvinoEventsHelper.ChangeAnimation(entity, IdleAnim, true, 1f, false, false);
                }
                else if (animEvent.AnimationName == DeathAnim && animEvent.AnimationEvent == "Start")
                {
                    RemoveAsObstacle();
                }
            }
        }

        private void SpawnDamager()
        {
            var damagerPresset = Globals.Content.Damagers.GetById("Circular");

            var damager = damagerPresset.Spawn(transform);
            damager.transform.position = transform.position;

            var damagerScript = damager.GetComponent<DamagerAttackScript>();

            var damagerState = GetComponent<Damager>();

            // The damage comes from this spike's entity combined with the Damager component on
            // this object; the spawned damager hits TargetLayer.
            var attackValues = CombatRules.ComputeAttackValues(entity, damagerState);

            damagerScript.SetProperties(damagerState.DamagerData, attackValues, new(), 1);

            damagerScript.Configure(entity, new(), Vector2.zero, TargetLayer);
        }

        void AddAsObstacle()
        {
            // The collider is enabled before the update is posted, mirroring RemoveAsObstacle, so
            // the posted bounds belong to the active collider.
            obstacleCollider.enabled = true;
            UpdatePathfinding();
        }

        void RemoveAsObstacle()
        {
            // Posts the bounds while the collider is still enabled, then disables it so the
            // recomputed area no longer blocks paths.
            UpdatePathfinding();
            obstacleCollider.enabled = false;
        }

        void UpdatePathfinding()
        {
            // This goes through the global event bus rather than this entity, so grid handlers
            // outside this object receive it.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateGridForObject, new ObstacleColliderBoundsEventArgs()
            {
                ColliderBounds = obstacleCollider.bounds
            });
        }
    }
}
