/*
 * Controls a giant hen whose behaviour is a set of bit flags rather than a single state. It starts
 * sitting with its road blocker up. A hit from an attacker, or a call to GoToLocation, makes it
 * stand up, and the end of the getting-up animation decides what comes next. In attack mode each
 * update looks for the closest visible enemy, then waits, walks toward it or wanders, and fires
 * melee or stomp moves; CombatMoveEnded returns it to idle. When walking to a location, arrival
 * sits it down again, restores the blocker and notifies GiantHenNPC.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using dorvino.code.engine;
using dorvino.code.engine.unityextensions;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class GiantHen : DorvinoBehaviour
    {
        GiantHenNPC henNPC;

        /// <summary>
        /// Each value is a separate bit, so several can hold at once, such as AttackMode together
        /// with WaitIdle (1 | 8 = 9).
        /// </summary>
        [Flags]
        public enum HenState
        {
            AttackMode = (1 << 0),
            SittingDown = (1 << 1), // Default behaviour, waiting to be interacted with
            GettingUp = (1 << 2),
            WaitIdle = (1 << 3),
            WalkingTowardsEnemy = (1 << 4),
            WalkingRandomly = (1 << 5),
            WalkingTowardsLocation = (1 << 6),
            Attacking = (1 << 7)
        }

        public float MinIdleTime = 1;
        public float MaxIdleTime = 2;
        [Range(0, 1)]
        public float StompOrWalkTowardsEnemy; // The chance to stomp when idle and an enemy is near by
        public float VisionRange = 10;
        public float StompRange = 5;
        [Range(0, 1)]
        public float MeleeOrStomp; // The chance to melee attack when in range
        public float MeleeRange = 2;
        public float MaxWalkingDuration = 3;
        public float MinWalkingDuration = 1;

        public LayerMask EnemyLayer;
        public LayerMask EnvironmentLayer;
        public GameObject RoadBlocker;

        float idleTime = 0;
        /// <summary>
        /// Chosen again for each wander, between MinWalkingDuration and MaxWalkingDuration;
        /// OnUpdate ends the wander once walkTimelapse reaches it.
        /// </summary>
        float currentWalkDuration = 3;

        PathfinderBehaviour pathfinder;
        CombatMoves combatMoves;

        [EnumFlag]
        public HenState CurrentState = new HenState();

        /// <summary>
        /// Holds at most one target, rebuilt on every update by GetEnemy.
        /// </summary>
        List<Transform> currentEnemies;

        const string UniqueName = "giant_hen";

        /// <summary>
        /// Set by GoToLocation and run when the getting-up animation ends outside attack mode; it
        /// stays assigned after running.
        /// </summary>
        Action onFinishedGettingUp;

        public override void GetReferences()
        {
            base.GetReferences();

            pathfinder = GetComponent<PathfinderBehaviour>();
            combatMoves = GetComponent<CombatMoves>();

            henNPC = GetComponent<GiantHenNPC>();

            // SitDown replaces every flag with SittingDown, so gathering references resets the hen
            // to its resting state.
            SitDown();
            AddRoadBlocker();

            currentEnemies = new List<Transform>();
        }

        void EnterAttackMode()
        {
            RemoveRoadBlocker();
            // AttackMode is added before GetUp, so the end of the getting-up animation starts a
            // melee instead of running onFinishedGettingUp.
            AddState(HenState.AttackMode);
            GetUp();
        }

        public void GoToLocation(Vector2 destination)
        {
            RemoveState(HenState.SittingDown);
            GetUp();
            // The destination is applied only when the AnimationEvent handler sees the getting-up
            // animation report Complete or Interrupted.
            onFinishedGettingUp = () =>
            {
                pathfinder.PathfindingTarget = destination;
                AddState(HenState.WalkingTowardsLocation);
            };
        }

        public void AddRoadBlocker()
        {
            if (RoadBlocker)
            {
                RoadBlocker.SetActive(true);
            }
        }

        public void RemoveRoadBlocker()
        {
            if (RoadBlocker)
            {
                RoadBlocker.SetActive(false);
            }
        }

        private void SetState(HenState state)
        {
            // Replaces all flags at once, unlike AddState and RemoveState, which change only the
            // given bits.
            CurrentState = state;
        }
        private void AddState(HenState state)
        {
            CurrentState |= state;
        }

        private void RemoveState(HenState state)
        {
            CurrentState &= ~state;
        }

        public bool HasState(HenState state)
        {
            // True only if every bit of the argument is set. For example, with CurrentState 9
            // (AttackMode | WaitIdle), HasState(WaitIdle) gives 9 & 8 = 8, which is true.
            return (CurrentState & state) == state;
        }

        /// <summary>
        /// Unlike HasState with combined flags, this returns true if any one of the listed flags is
        /// set.
        /// </summary>
        bool HasAnyState(params HenState[] states)
        {
            foreach (var state in states)
            {
                if (HasState(state))
                {
                    return true;
                }
            }

            return false;
        }

        void GetEnemy()
        {
            currentEnemies.Clear();
            // Only the closest visible target on EnemyLayer is considered, with EnvironmentLayer
            // blocking sight; an invisible or underground target leaves the list empty.
            GameObject hero = DorvinoPhysics.GetClosestVisibleTarget(transform, VisionRange, (int)EnemyLayer, (int)EnvironmentLayer);
            if (hero == null)
            {
                return;
            }

            CharacterStats stats = hero.GetComponent<CharacterStats>();
            if ( stats.IsInvisible || stats.IsUnderground )
            {
                return;
            }

            currentEnemies.Add(hero.transform);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();


            GetEnemy();

            if (HasState(HenState.AttackMode))
            {
                HandleAttackMode();
            }

            // The wander timer runs in every mode and uses the game time elapsed for this entity.
            if (HasState(HenState.WalkingRandomly))
            {
                walkTimelapse += DorvinoTime.GetElapsedGameTime(entity);
                if (walkTimelapse >= currentWalkDuration)
                {
                    RemoveState(HenState.WalkingRandomly);
                    EnterIdle();
                }
            }
        }

        float walkTimelapse = 0;

        void HandleAttackMode()
        {
            if (HasState(HenState.SittingDown))
            {
                HandleSittingDown();
            }

            if (HasState(HenState.WaitIdle))
            {
                HandleIdle();
            }

            if (HasState(HenState.WalkingTowardsEnemy))
            {
                HandleWalkingTowardsEnemy();
            }

            // While idling or wandering, no attack starts, even with an enemy in melee range.
            if (HasAnyState(HenState.WaitIdle, HenState.WalkingRandomly))
            {
                return;
            }

            // Each enemy closer than MeleeRange in isometric distance triggers an attack. With
            // MeleeOrStomp at 0.3, a roll of 0.25 melees and a roll of 0.5 stomps.
            foreach (Transform enemy in currentEnemies)
            {
                Vector3 position = enemy.transform.position;
                Vector3 thisPosition = transform.position;
                float enemyDistance = DorvinoMath.IsometricDistanceHack(position, thisPosition);
                if (enemyDistance < MeleeRange)
                {
                    var rnd = UnityEngine.Random.Range(0f, 1f);
                    if (rnd <= MeleeOrStomp)
                    {
                        StartMelee(enemy);
                    }
                    else
                    {
                        StartStomp(enemy);

                    }
                }
            }
        }

        void StartStomp(Transform enemy = null)
        {
            ExecuteMove("GiantHenStomp", "stomp", enemy);
        }

        void StartMelee(Transform enemy = null)
        {
            ExecuteMove("GiantHenMelee", "melee_attack", enemy);
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId)
            {
                case DorvinoEvents.CombatMoveEnded:
                    // Only moves started by ExecuteMove set Attacking. Idle restarts without
                    // changing the animation, and the pathfinder that ExecuteMove disabled is
                    // turned back on.
                    if (HasState(HenState.Attacking))
                    {
                        RemoveState(HenState.Attacking);
                        EnterIdle(false);
                        pathfinder.enabled = true;
                    }
                    break;

                case DorvinoEvents.ReachedTarget:
                    if (HasState(HenState.WalkingRandomly))
                    {
                        RemoveState(HenState.WalkingRandomly);
                        EnterIdle();
                    }
                    if (HasState(HenState.WalkingTowardsLocation))
                    {
                        RemoveState(HenState.WalkingTowardsLocation);
                        SitDown();
                        AddRoadBlocker();
                        // GiantHenNPC disables itself when rage begins, so only a peaceful walk
                        // reports back to it.
                        if (henNPC != null && henNPC.enabled)
                        {
                            henNPC.ReachedTarget();
                        }
                    }
                    break;

                case DorvinoEvents.Destroyed:
                    enabled = false;
                    break;

                case DorvinoEvents.AnimationEvent:
                    AnimationEventArgs animationEvent = eventArgs as AnimationEventArgs;
                    // An interrupted get-up also counts as finished, so the follow-up still runs.
                    if (HasState(HenState.GettingUp) && animationEvent.AnimationName == "getting_on_feet")
                    {
                        if (animationEvent.AnimationEvent == "Complete" || animationEvent.AnimationEvent == "Interrupted")
                        {
                            RemoveState(HenState.GettingUp);
                            if (HasState(HenState.AttackMode))
                            {
                                float distance = 0;
                                // In attack mode the hen opens with a melee at the closest enemy,
                                // which is null when none is seen.
                                StartMelee(GetClosestEnemy(out distance));
                            }
                            else if (onFinishedGettingUp != null)
                            {
                                onFinishedGettingUp();
                            }
                        }

                    }

                    // Once the sit-down animation completes, a looping sitting idle takes over.
                    if (HasState(HenState.SittingDown) && animationEvent.AnimationName == "sitting_on_ground")
                    {
                        if (animationEvent.AnimationEvent == "Complete")
                        {
                            entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = "sitting_idle", Loop = true });
                        }
                    }
                    break;

                case DorvinoEvents.Hit:
                    HitResultsEventArgs hitResult = eventArgs as HitResultsEventArgs;
                    if (HasState(HenState.SittingDown))
                    {
                        // Only a hit that has an attacker wakes a sitting hen; a hit without one
                        // leaves it seated.
                        if (hitResult.Attacker)
                        {
                            RemoveState(HenState.SittingDown);
                            EnterAttackMode();
                        }
                    }
                    break;
                    
            }
        }

        void HandleWalkingTowardsEnemy()
        {
            float distance = 0;
            Transform enemy = GetClosestEnemy(out distance);
            if (enemy)
            {
                pathfinder.PathfindingObjectTarget = enemy.gameObject;
            }
            else
            {
                // Losing sight of every enemy drops the hen back to idle, where HandleIdle picks a
                // new action once idleTime runs out.
                RemoveState(HenState.WalkingTowardsEnemy);
                AddState(HenState.WaitIdle);
            }
        }

        void HandleWalkingRandomly()
        {
            Vector2 position;
            // Picks a point up to 3 units away on each axis from the current position.
            position.x = transform.position.x + UnityEngine.Random.Range(-3f, 3f);
            position.y = transform.position.y + UnityEngine.Random.Range(-3f, 3f);

            pathfinder.PathfindingTarget = position;
        }

        void HandleSittingDown()
        {
            foreach (Transform enemy in currentEnemies)
            {
                Vector3 position = enemy.transform.position;
                Vector3 thisPosition = transform.position;
                float enemyDistance = DorvinoMath.IsometricDistanceHack(position, thisPosition);
                // Any enemy within VisionRange makes the sitting hen stand up.
                if (enemyDistance < VisionRange)
                {
                    RemoveState(HenState.SittingDown);
                    GetUp();
                }
            }
        }

        void HandleIdle()
        {
            float timeElapsed = DorvinoTime.GetElapsedGameTime(entity);
            // idleTime counts down in game time; for example, with MinIdleTime 1 and MaxIdleTime 2
            // it lasts between 1 and 2 units of game time.
            idleTime -= timeElapsed;
            if (idleTime < 0)
            {
                if (currentEnemies.Count == 0)
                {
                    RemoveState(HenState.WaitIdle);
                    EnterMovingRandomly();
                    return;
                }

                var rnd = UnityEngine.Random.Range(0f, 1f);
                // With no enemy the hen wanders. Otherwise a roll at or below
                // StompOrWalkTowardsEnemy tries a stomp, and a higher roll walks toward the enemy.
                if (rnd <= StompOrWalkTowardsEnemy)
                {
                    RemoveState(HenState.WaitIdle);
                    TryToStomp();
                }
                else
                {
                    RemoveState(HenState.WaitIdle);
                    EnterMovingTowardsEnemy();
                }
            }
        }

        void EnterMovingTowardsEnemy()
        {
            AddState(HenState.WalkingTowardsEnemy);
        }

        void EnterMovingRandomly()
        {
            AddState(HenState.WalkingRandomly);
            walkTimelapse = 0;
            currentWalkDuration = UnityEngine.Random.Range(MinWalkingDuration, MaxWalkingDuration);
            HandleWalkingRandomly();
        }

        void TryToStomp()
        {
            float distance = 0;

            Transform enemy = GetClosestEnemy(out distance);

            // A stomp needs the closest enemy within StompRange; otherwise the hen wanders
            // instead.
            if (enemy != null && distance < StompRange)
            {
                StartStomp(enemy);
            }
            else
            {
                EnterMovingRandomly();
            }
        }

        void ExecuteMove(string moveName, string animName, Transform target)
        {
            RemoveState(HenState.WalkingTowardsEnemy);
            AddState(HenState.Attacking);

            // Targets are limited to the Player layer mask.
            combatMoves.ExecuteCombatMove(
                    moveName,
                animName,
                    1 << LayerMask.NameToLayer("Player"),
                target,
                    false,
                    false
                );
            // The pathfinder stays off until CombatMoveEnded turns it back on, so the hen does not
            // move during the attack.
            pathfinder.DestroyCurrentPath();
            pathfinder.enabled = false;
        }

        Transform GetClosestEnemy(out float distance)
        {
            Transform closestEnemy = null;

            // Starts at float.MaxValue so that any enemy is closer. With no enemies it returns
            // null, and distance stays at MaxValue.
            distance = float.MaxValue;
            foreach (Transform enemy in currentEnemies)
            {
                float enemyDistance = DorvinoMath.IsometricDistanceHack(enemy.transform.position, transform.position);
                if (enemyDistance < distance)
                {
                    closestEnemy = enemy;
                    distance = enemyDistance;
                }
            }

            return closestEnemy;
        }

        void EnterIdle(bool playAnimation = true)
        {
            AddState(HenState.WaitIdle);
            if (playAnimation)
            {
                entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = "idle", Loop = true });
            }
            // A new idle length is picked each time, and the current path is dropped so the hen
            // stops in place.
            idleTime = UnityEngine.Random.Range(MinIdleTime, MaxIdleTime);
            pathfinder.DestroyCurrentPath();
        }

        void GetUp()
        {
            // CharacterState is on while the hen stands and off while it sits; GetUp and SitDown
            // switch it.
            GetComponent<CharacterState>().enabled = true;
            AddState(HenState.GettingUp);
            entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = "getting_on_feet", Loop = false });
        }

        void SitDown()
        {
            GetComponent<CharacterState>().enabled = false;
            SetState(HenState.SittingDown);
            entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = "sitting_on_ground", Loop = false });
        }
    }
}
