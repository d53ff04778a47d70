/*
 * Briefly slows gameplay time in response to events. Cleared encounters, zaldezo melee hits and
 * explicit frame-freeze events each request a target time scale and a duration. Each update, after
 * handling events, TryFreezeFrame waits Delay in unscaled seconds. It then applies the target
 * scale for the duration, and finally restores the scale that was active before the freeze began.
 * A new request during a freeze replaces the target, duration and delay, but keeps the scale
 * cached at the start.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.entitysystems
{
    public class FrameFreezeSystem : DorvinoSystem
    {
        public float Delay = 0.2f;
        public float CombatEncounterTimeScale = 0.25f;
        public float CombatEncounterDuration = 1f;
        public float EntityDamagedTimeScale = 0.25f;
        public float EntityDamagedDuration = 0.5f;

        private float targetTimeScale = 1;
        private float cachedTimeScale = 1;

        private float currentTimeLeft;
        private float delay;

        private const string UniqueIdentifier = "FrameFreezeSystem";

        private DorvinoBusSystem.FrameEventCallback OnCombatEncounterCleared_cb;
        private DorvinoBusSystem.FrameEventCallback OnEntityDamaged_cb;
        private DorvinoBusSystem.FrameEventCallback OnFrameFreeze_cb;

        protected override void OnStart()
        {
            OnCombatEncounterCleared_cb = OnCombatEncounterCleared;
            OnEntityDamaged_cb = OnEntityDamaged;
            OnFrameFreeze_cb = OnFrameFreeze;
            base.OnStart();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.CombatEncounterCleared, UniqueIdentifier, OnCombatEncounterCleared_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityDamaged, UniqueIdentifier, OnEntityDamaged_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.FrameFreeze, UniqueIdentifier, OnFrameFreeze_cb);
            
            TryFreezeFrame();
        }

        private void OnCombatEncounterCleared(DorvinoEventArgs eventArgs)
        {
            StartFrameFreeze(CombatEncounterTimeScale, CombatEncounterDuration);
        }

        private void OnEntityDamaged(DorvinoEventArgs eventArgs)
        {
            var ea = eventArgs as HitResultsEventArgs;
            // Only melee hits made by "zaldezo" trigger slow motion.
            if (ea.Attacker != null && ea.Attacker.HasTag("zaldezo") &&
                ea.IsMelee)
            {
                StartFrameFreeze(EntityDamagedTimeScale, EntityDamagedDuration);
            }
        }

        private void OnFrameFreeze(DorvinoEventArgs eventArgs)
        {
            var ea = eventArgs as FrameFreezeEventArgs;
            
            StartFrameFreeze(ea.TimeScale, ea.Duration);
        }

        private void StartFrameFreeze(float target, float duration)
        {
            // The scale is cached only when no freeze is running, so overlapping requests never
            // record an already slowed scale as the one to restore.
            if (currentTimeLeft <= 0f)
            {
                cachedTimeScale = DorvinoTime.GameTimeScale;
            }

            currentTimeLeft = duration;
            targetTimeScale = target;
            // The delay restarts on every request. During an active freeze, the previous slowed
            // scale stays in effect while the new delay counts down.
            delay = Delay;
        }

        private void TryFreezeFrame()
        {
            if (currentTimeLeft > 0f)
            {
                if (delay > 0f)
                {
                    // Unscaled time keeps the countdowns independent of the slowed gameplay time.
                    delay -= Time.unscaledDeltaTime;
                    return;
                }
                // The target is reapplied every frame while the freeze lasts.
                DorvinoTime.SetGameplayTimeScale(targetTimeScale);

                // Example: Delay 0.2 and duration 0.5 at 60 frames per second give about 12 frames
                // of waiting, then roughly 30 slowed frames before the cached scale returns.
                currentTimeLeft -= Time.unscaledDeltaTime;
                if (currentTimeLeft <= 0f)
                {
                    currentTimeLeft = 0f;
                    targetTimeScale = 1;
                    DorvinoTime.SetGameplayTimeScale(cachedTimeScale);
                }
            }
        }
    }
}
