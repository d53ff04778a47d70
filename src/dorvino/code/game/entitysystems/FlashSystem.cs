/*
 * Tints entities toward a colour and back in repeated pulses. Each update it handles pending
 * damage, flash-request and powershot-ready events. Each event starts a DamageFlash coroutine on
 * the target's Spine skeleton, found among its children, and on its own sprite renderer. Damage
 * flashes are skipped when no damage was taken or the defender is missing. Powershot-ready uses
 * ZaldezoPowershotProperties. The other two use GetFlashComponents, which returns
 * ZaldezoFlashProperties whatever the tags are. Several flashes on one entity can run at once, and
 * each writes the colour every frame.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;

namespace dorvino.code.game.entitysystems
{
    public class FlashSystem : DorvinoSystem
    {
        public FlashProperties ZaldezoFlashProperties;
        public FlashProperties ZaldezoPowershotProperties;

        private const string UniqueName = "flash_system";
        private DorvinoBusSystem.FrameEventCallback EntityDamaged_cb;
        private DorvinoBusSystem.FrameEventCallback FlashRequested_cb;
        private DorvinoBusSystem.FrameEventCallback OnPowershotReady_cb;

        /// <summary>
        /// Duration is the whole flash in the entity's game seconds, Cycles is how many pulses fit
        /// into it, and Color is the tint at each pulse's peak.
        /// </summary>
        [System.Serializable]
        public struct FlashProperties
        {
            public float Duration;
            public float Cycles;
            public Color Color;
        }

        private void Start()
        {
            // Delegates are cached once, so each update passes the same objects instead of
            // building new ones.
            EntityDamaged_cb = EntityDamaged;
            FlashRequested_cb = FlashRequested;
            OnPowershotReady_cb = OnPowershotReady;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityDamaged, UniqueName, EntityDamaged_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.FlashRequested, UniqueName, FlashRequested_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.PowershotReady, UniqueName, OnPowershotReady_cb);
        }

        private void OnPowershotReady(DorvinoEventArgs eventArgs)
        {
            var ea = eventArgs as HitResultsEventArgs;

            var defender = ea.Defender;
            SkeletonAnimation animation = defender.GetComponentInChildren<SkeletonAnimation>();
            SpriteRenderer sprite = defender.GetComponent<SpriteRenderer>();
            
            StartCoroutine(DamageFlash(defender, animation, sprite,
                ZaldezoPowershotProperties.Duration, ZaldezoPowershotProperties.Cycles,
                ZaldezoPowershotProperties.Color));
        }

        public void EntityDamaged(DorvinoEventArgs eventArgs)
        {
            var ea = eventArgs as HitResultsEventArgs;

            var defender = ea.Defender;

            // Zero-damage hits, such as blocked ones, produce no flash.
            if (ea.DamageTaken <= 0 || !defender)
            {
                return;
            }
            
            SkeletonAnimation animation = defender.GetComponentInChildren<SkeletonAnimation>();
            SpriteRenderer sprite = defender.GetComponent<SpriteRenderer>();
            
            // The tags are passed in but do not change the result.
            GetFlashComponents(defender.Tags, out var flashDuration, out var flashCycles, out var flashColor);
            
            StartCoroutine(DamageFlash(defender, animation, sprite, flashDuration, flashCycles, flashColor));
        }

        public void FlashRequested(DorvinoEventArgs eventArgs)
        {
            var ea = eventArgs as FlashRequestedEventArgs;

            var defender = ea.TargetEntity;

            SkeletonAnimation animation = defender.GetComponentInChildren<SkeletonAnimation>();
            SpriteRenderer sprite = defender.GetComponent<SpriteRenderer>();
            
            GetFlashComponents(defender.Tags, out var flashDuration, out var flashCycles, out var flashColor);
            
            StartCoroutine(DamageFlash(defender, animation, sprite, flashDuration, flashCycles,
                flashColor));
        }

        private void GetFlashComponents(TagList tags, out float flashDuration, out float flashCycles, out Color flashColor)
        {
            flashDuration = ZaldezoFlashProperties.Duration;
            flashCycles = ZaldezoFlashProperties.Cycles;
            flashColor = ZaldezoFlashProperties.Color;
        }

        public IEnumerator DamageFlash(Entity entity, SkeletonAnimation skeletonAnimation, SpriteRenderer spriteRenderer, float flashDuration, float flashCycles,
            Color flashColor)
        {
            // Example: Duration 0.6 and Cycles 3 give 0.2 seconds per pulse. With Cycles of zero
            // the loop never runs, and only the final reset happens.
            float cycleDuration = flashDuration / flashCycles;
            // The flash always ends on white, not on whatever colour the renderer had before.
            Color initialColor = Color.white;
            float flashCyclesDone = 0;

            while (flashCyclesDone < flashCycles)
            {
                // The phase starts at -pi/2, so the factor is 0 at each whole cycle count and 1
                // halfway through. Traced: 0 cycles gives factor 0, 0.25 gives t=0 and factor 0.5,
                // and 0.5 gives factor 1.
                float t = -Mathf.PI / 2 + flashCyclesDone * Mathf.PI * 2;
                float lerpFactor = Mathf.Sin(t) * 0.5f + 0.5f;
                var newColor = Color.Lerp(initialColor, flashColor, lerpFactor);
                
                SetRendererOrSkeletonColor(skeletonAnimation, spriteRenderer, newColor);
                // Progress advances by the entity's elapsed game time divided by the pulse length.
                // Example: 0.02 seconds over a 0.2-second pulse adds 0.1 cycles.
                flashCyclesDone += DorvinoTime.GetElapsedGameTime(entity) / cycleDuration;
                yield return null;
            }

            // The loop exits between samples, so this reset removes any tint left by the last
            // step.
            SetRendererOrSkeletonColor(skeletonAnimation, spriteRenderer, initialColor);
        }

        private void SetRendererOrSkeletonColor(SkeletonAnimation skeletonAnimation, SpriteRenderer spriteRenderer,
            Color c)
        {
            // When both a skeleton and a sprite exist, both are coloured.
            if (skeletonAnimation != null) skeletonAnimation.skeleton.SetColor(c);
            if (spriteRenderer != null) spriteRenderer.color = c;
        }
    }
}
