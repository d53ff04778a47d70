/*
 * Places and resolves a falling spear. After Delay of game time it appears at the player's
 * predicted position plus a random offset. Its fall animation events then drive the rest: Peak
 * spawns the landing VFX and a circular damager and starts the lifetime clock. Complete either
 * removes the spear when the player stands on it or turns it into a pathfinding obstacle. While
 * landed and within Lifetime, it applies SpearEffect to targets in range every frame.
 */
using UnityEngine;

using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    class KikimoraSpearBehaviour : DorvinoBehaviour
    {
        /// <summary>
        /// Radius of the player check made when the fall completes, centred on the spear.
        /// </summary>
        private const float TargetCheckRadius = 0.5f;
        public LayerMask TargetLayer;
        private Collider2D obstacleCollider;

        public string FallAnimation;
        public GameObject OnLandVFX;
        public Buff SpearEffect;

        [HideInInspector]
        public Entity PlayerEntity;
        [HideInInspector]
        public float AnticipationTime;
        [HideInInspector]
        public float SpearOffset;
        [HideInInspector]
        public float Delay;

        public float BuffEffectRange = 1.0f;
        public float Lifetime = 3.0f;

        protected CharacterStats charStats;
        protected MeshRenderer meshRenderer;
        protected Spine.Unity.SkeletonAnimation skeletonAnimation;
        protected AnimationPlayback animPlayback;
        protected bool hasLanded, animStarted;
        protected float timelapse;
        protected Vector2 futurePlayerPos;
        protected GameObject OnLandVFXInstance;
        /// <summary>
        /// Shared result buffer for the per-frame overlap check. With ten slots, targets beyond the
        /// tenth in one frame are not seen.
        /// </summary>
        protected Collider2D[] hits;
        protected float lifetimeTimelapse;
        protected Damager damager;

        public override void GetReferences()
        {
            base.GetReferences();

            hits = new Collider2D[10];
            charStats = GetComponent<CharacterStats>();
            obstacleCollider = GetComponent<Collider2D>();
            meshRenderer = GetComponent<MeshRenderer>();
            skeletonAnimation = GetComponent<Spine.Unity.SkeletonAnimation>();
            animPlayback = GetComponent<AnimationPlayback>();
            damager = GetComponent<Damager>();
        }

        private bool damagerSpawned;
        private void Update()
        {
            // Until Delay elapses the spear stays put; its renderer, skeleton and playback are
            // switched on only once the wait is over.
            if (!animStarted)
            {
                timelapse += DorvinoTime.GetElapsedGameTime(entity);

                if (timelapse >= Delay)
                {
                    // The target is fixed once here and reused by the VFX and buff checks, so the
                    // spear does not follow the player after it appears.
                    futurePlayerPos = GetFuturePlayerPos() + RandomTargetOffset();
                    transform.position = futurePlayerPos;
                    animStarted = true;
                    meshRenderer.enabled = true;

                    skeletonAnimation.enabled = true;
                    animPlayback.enabled = true;
                }
            }

            if (hasLanded)
            {
                lifetimeTimelapse += DorvinoTime.GetElapsedGameTime(entity);

                // Lifetime is counted from the Peak event, not from spawn. Once it passes, the
                // kill is requested each frame until the death animation is current, after which
                // neither branch runs. Before that, the buff check runs every frame.
                if (lifetimeTimelapse >= Lifetime && animPlayback.CurrentSkeleton.AnimationName != "death")
                {
                    charStats.ForceKillEnemy();
                }
                else if (lifetimeTimelapse < Lifetime)
                {
                    CheckCollisions();
                }
            }
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            switch (eventId)
            {
                case DorvinoEvents.AnimationEvent:
                    AnimationEventArgs animationArgs = eventArgs as AnimationEventArgs;

                    if (animationArgs.AnimationName == FallAnimation)
                    {
                        // Peak marks the impact: the VFX goes to the target point and the damager
                        // is spawned at the spear. Setting hasLanded starts the lifetime and buff
                        // checks in Update.
                        if (animationArgs.AnimationEvent == "Peak")
                        {
                            if (OnLandVFX)
                            {
                                OnLandVFXInstance = OnLandVFX.Spawn();
                                OnLandVFXInstance.transform.position = futurePlayerPos;
                            }

                            SpawnDamager();
                            hasLanded = true;
                        }
                        else if (animationArgs.AnimationEvent == "Complete")
                        {
                            // This check uses only the layer named Player, not TargetLayer. If a
                            // player collider lies within 0.5 of the spear, the spear kills itself
                            // instead of staying as an obstacle.
                            Collider2D hit = Physics2D.OverlapCircle(transform.position, TargetCheckRadius, 1 << LayerMask.NameToLayer("Player"));

                            if (hit)
                            {
                                charStats.ForceKillEnemy();
                            }
                            else
                            {
                                AddAsObstacle();
                                entity.PostSelfEvent(
                                    DorvinoEvents.AnimationChanging,
                                    new AnimationChangingEventArgs()
                                    {
                                        AnimationName = "idle",
                                        Loop = true
                                    }
                                );
                            }
                        }
                    }

                    break;
            }
        }

        public override void OnDestroy()
        {
            // The landing VFX is told to enter its death state. It only exists if OnLandVFX was
            // set and Peak fired.
            if (OnLandVFXInstance)
            {
                KikimoraManagerVFX kikimoraVFXScript = OnLandVFXInstance.GetComponent<KikimoraManagerVFX>();
                kikimoraVFXScript.GoToDeathState();
            }

            RemoveAsObstacle();
            base.OnDestroy();
        }

        protected void AddAsObstacle()
        {
            obstacleCollider.enabled = true;
            UpdatePathfinding();
        }

        protected void RemoveAsObstacle()
        {
            UpdatePathfinding();
        }

        /// <summary>
        /// Posts the collider's current bounds so the pathfinding grid there is updated; both
        /// adding and removing the obstacle go through this.
        /// </summary>
        protected void UpdatePathfinding()
        {
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateGridForObject, new ObstacleColliderBoundsEventArgs { ColliderBounds = obstacleCollider.bounds });
        }

        protected void SpawnDamager()
        {
            // Spawns the circular damager at the spear, with attack values computed from this
            // entity and its own Damager. It hits only TargetLayer.
            DamagerID damagerRes = Globals.Content.Damagers.GetById("Circular");
            DamagerID damagerInstance = damagerRes.Spawn(transform.position);

            DamagerAttackScript dmgScript = damagerInstance.GetComponent<DamagerAttackScript>();
            AttackValues attackValues = CombatRules.ComputeAttackValues(entity, damager, null);
            dmgScript.SetProperties(damager.DamagerData, attackValues, default(CombatMoveInstanceData), 1.0f);
            dmgScript.Configure(entity, new CombatMoveData(), Vector2.zero, TargetLayer);
        }

        /// <summary>
        /// Extrapolates along the player's facing at their desired speed for AnticipationTime.
        /// Example: player at (2,0) with z zero, Facing (1,0), DesiredSpeed magnitude 3 and
        /// AnticipationTime 0.5 gives (2,0) + (1,0)·3·0.5 = (3.5,0). With no player, the spear's
        /// own position is used.
        /// </summary>
        protected Vector2 GetFuturePlayerPos()
        {
            if (PlayerEntity == null)
            {
                return transform.position;
            }

            MovementData data = PlayerEntity.GetComponent<MovementData>();
            Vector3 newMoveVector = new Vector3(data.Facing.x, data.Facing.y, PlayerEntity.transform.position.z);
            Vector3 FuturePosition = PlayerEntity.transform.position + newMoveVector.normalized * data.DesiredSpeed.magnitude * AnticipationTime;
            return FuturePosition;
        }

        protected Vector2 RandomTargetOffset()
        {
            // A random point inside a disc of radius SpearOffset; with SpearOffset 2 the landing
            // point moves up to 2 units from the prediction.
            return SpearOffset * Random.insideUnitCircle;
        }

        protected void CheckCollisions()
        {
            if (SpearEffect == null)
            {
                return;
            }

            DorvinoDebug.DrawCircle(futurePlayerPos, BuffEffectRange, Color.green);
            int numCols = Physics2D.OverlapCircleNonAlloc(futurePlayerPos, BuffEffectRange, hits, TargetLayer);

            for (int i = 0; i < numCols; i++)
            {
                if (hits[i] == null)
                {
                    // An invalid hit is skipped, so the check goes on for every target after it
                    // in the buffer.
                    continue;
                }

                Entity target = hits[i].GetComponent<Entity>();
                if (target == null || target.IsDead)
                {
                    continue;
                }

                // Dead entities and colliders without an Entity or BuffHolder are ignored. The
                // buff is added again on every frame a target stays in range.
                BuffHolder targetBuffHolder = target.GetComponent<BuffHolder>();
                if (targetBuffHolder == null)
                {
                    continue;
                }

                targetBuffHolder.AddBuff(SpearEffect);
            }
        }
    }
}
