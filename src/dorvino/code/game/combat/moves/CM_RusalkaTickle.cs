/*
 * A grab move that holds the current target in place and drains its health. At start, the move
 * cancels itself unless the target is tagged "Player". At "Peak" it tries the grab, which needs an
 * Entity within EffectiveActionRange. On success it spawns vines on the target, cancels and
 * flushes the target's moves, adds a speed stat mod, plays "blushing" on the target, subscribes to
 * its events and plays a loop. While the hold lasts, OnUpdate deals damage scaled by game time and
 * flashes the target at set intervals. The hold ends in one of three ways: the target starts a
 * move listed in InterruptingMoveNames, this entity is hit, or the move ends.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    internal class CM_RusalkaTickle : CombatMoveScript
    {
        private const uint FlashRequestedEventId = DorvinoEvents.FlashRequested;
        private const uint SourceHitEventId = DorvinoEvents.Hit;
        private const uint CombatMoveStartedEventId = DorvinoEvents.CombatMoveStarted;
        private const uint AnimationChangingEventId = DorvinoEvents.AnimationChanging;

        /// <summary>
        /// These names are compared exactly, case and spaces included, against the Settings.Name of
        /// each combat move the held entity starts.
        /// </summary>
        private static readonly string[] InterruptingMoveNames =
        {
            "ZaldezoDodge",
            "ZaldezoMeleeInstant1",
            "ZaldezoMeleeInstant2",
            "ZaldezoMeleeInstant3",
            "Zaldezo Secondary Shovel",
            "ZaldezoSecondaryScytheWhirlwind",
            "Zaldezo Shield Dash",
            "ZaldezoRevive"
        };

        public GameObject VFXVinesPrefab;

        private Entity enemy;
        private GameObject VFXInstance;
        private CharacterStats enemyStats;
        private bool isTickling;
        private float timelapse;

        public float DamagePerSecond = 10f;
        public float TimeBetweenColorFlash = 1f;

        private string StatsUniqueId = "CM_RusalkaTickle";

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            CombatMoves combatMoves = sourceEntity.GetComponent<CombatMoves>();

            if (state.CurrentTarget == null || state.CurrentTarget.tag != "Player")
            {
                // The move is canceled right away when there is no target or the target is not
                // tagged "Player".
                combatMoves.ForceCancelActiveMove(false);
            }
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (eventName != "Peak")
                return;

            if (TickleZaldezo())
            {
                isTickling = true;
                ChangeEntityAnimation("tickle_loop", true);
            }
            else
            {
                // A failed grab, whether from no target, no Entity or being out of range, skips
                // the loop and goes straight to "tickle_end".
                ChangeEntityAnimation("tickle_end", false);
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (isTickling && enemyStats)
            {
                // The damage is per second scaled by frame time. With DamagePerSecond 10 and a
                // 0.016 second frame, 0.16 damage is dealt that frame.
                float damage = DamagePerSecond * DorvinoTime.GetElapsedGameTime(sourceEntity);
                enemyStats.DealDamage(damage, false, sourceEntity, false, 1f);

                timelapse += DorvinoTime.GetElapsedGameTime(sourceEntity);
                // timelapse is reset to zero rather than reduced by the interval, so any overshoot
                // is dropped. A reading of 1.02 against an interval of 1 starts the next interval
                // from 0.
                if (timelapse >= TimeBetweenColorFlash)
                {
                    timelapse = 0f;
                    RequestFlash();
                }
            }
        }

        private bool TickleZaldezo()
        {
            if (!state.CurrentTarget)
                return false;

            enemy = state.CurrentTarget.GetComponent<Entity>();

            if (!enemy)
                return false;

            enemyStats = enemy.GetComponent<CharacterStats>();

            float distance = (sourceEntity.transform.position - state.CurrentTarget.position).magnitude;
            // This is plain straight-line distance between the two positions, compared with the
            // move's EffectiveActionRange.
            if (distance > settings.EffectiveActionRange)
                return false;

            VFXInstance = VFXVinesPrefab.Spawn(enemy.transform.position);

            CombatMoves enemyMoves = enemy.GetComponent<CombatMoves>();
            // Canceling the target's active move and flushing its buffered moves stops it from
            // carrying on with anything it had queued when the grab lands.
            enemyMoves.ForceCancelActiveMove(false);
            enemyMoves.FlushBufferedMoves();

            // The mod is keyed by StatsUniqueId, and each release path removes it with
            // RemoveStatMod using the same key.
            enemyStats.AddStatMod(StatsUniqueId, Stat.Speed, 0f, 0f);

            PlayAnimation(enemy, "blushing", true);

            // This subscription lets ZaldezoEvents watch the held entity's move starts. It is
            // removed in OnDestroy.
            enemy.RegisterForEvents(ZaldezoEvents);

            RequestFlash();
            return true;
        }

        private void RequestFlash()
        {
            FlashRequestedEventArgs args = new FlashRequestedEventArgs();
            args.TargetEntity = enemyStats.Entity;
            Globals.Instance.Events.PostPersistentEvent(FlashRequestedEventId, args);
        }

        private void PlayAnimation(Entity target, string animationName, bool loop)
        {
            AnimationChangingEventArgs args = new AnimationChangingEventArgs();
            args.AnimationName = animationName;
            args.Loop = loop;
            args.TimeScale = 1f;
            target.PostSelfEvent(AnimationChangingEventId, args);
        }

        private void KillVines()
        {
            if (VFXInstance)
            {
                PlayAnimation(VFXInstance.GetComponent<Entity>(), "death", false);
            }
        }

        public override void OnDestroy()
        {
            if (enemy != null)
            {
                enemy.UnregisterFromEvents(ZaldezoEvents);
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Stops the drain; if the hold is still active, the speed mod and vines are cleared here.
        /// </summary>
        public override void OnCombatMoveEnd()
        {
            base.OnCombatMoveEnd();
            // The interrupt and hit paths have already cleared isTickling and done their own
            // cleanup, so cleanup here runs only if the hold was still active when the move ended.
            if (isTickling)
            {
                if (enemyStats)
                {
                    enemyStats.RemoveStatMod(StatsUniqueId);
                }

                KillVines();
            }
            isTickling = false;
        }

        private void ZaldezoEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId != CombatMoveStartedEventId)
                return;

            CombatMoveEventArgs args = eventArgs as CombatMoveEventArgs;

            // A listed move breaks the hold. The speed mod is removed, this entity plays
            // "tickle_end" and the vines play their "death" animation.
            if (System.Array.IndexOf(InterruptingMoveNames, args.Settings.Name) >= 0)
            {
                isTickling = false;
                enemyStats.RemoveStatMod(StatsUniqueId);
                ChangeEntityAnimation("tickle_end", false);
                KillVines();
            }
        }

        public override void OnSourceEntityEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSourceEntityEvent(eventId, eventArgs);

            // Being hit releases the target the same way as an interrupt, but plays
            // "tickle_stagger" instead of "tickle_end".
            if (eventId == SourceHitEventId)
            {
                isTickling = false;

                if (enemyStats)
                {
                    enemyStats.RemoveStatMod(StatsUniqueId);
                }

                ChangeEntityAnimation("tickle_stagger", false);
                KillVines();
            }
        }
    }
}
