/*
 * Drains or heals the buff target over time depending on its "vile_tongue" tag, with matching
 * visuals. OnApply caches CharacterStats and Start builds the cutscene callback. Each Update event
 * checks for a cutscene, updates visuals and applies the health change. OnRemoved recycles any
 * spawned VFX and drops the stats reference.
 */
using FMODUnity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs {
    class CorruptionPuddleEffect : BuffEffect {

        public float Damage = 2f;
        protected CharacterStats stats;

        [EventRef]
        [Header("Vile Toungue Effect")]
        public string SFXSoundID;

        public GameObject VFX;
        GameObject instanceVFX;
        float flashTimelapse;
        float flashTimer = 1f;

        DorvinoBusSystem.FrameEventCallback OnGoToCutscene_cb;
        string UniqueId = "CorruptionPuddleEffect";

        private void Start() {

            OnGoToCutscene_cb = new DorvinoBusSystem.FrameEventCallback(OnGoToCutscene);
        }
        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {
            if (eventId == BuffEvent.Update) {
                // Removes this buff when event GoToCutscene arrives. The unique id keeps one registration
                // per effect.
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.GoToCutscene, UniqueId, OnGoToCutscene_cb);

                HandleVisuals(buffTarget);
                ApplyEffect(buffTarget);
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }
        public override void OnApply(Entity buffTarget, float buffDuration) {
            stats = buffTarget.GetComponent<CharacterStats>();
            base.OnApply(buffTarget, buffDuration);
        }
        public override void OnRemoved(Entity buffTarget) {
            stats = null;
            // The VFX is recycled and cleared so that a later application spawns a new one.
            if (instanceVFX != null) {
                instanceVFX.Recycle();
                instanceVFX = null;
            }
            base.OnRemoved(buffTarget);
        }

        /// <summary>
        /// A tagged target gets one VFX instance attached to its transform, spawned once and kept
        /// until removal. An untagged target instead requests a flash every flashTimer seconds of
        /// game time.
        /// </summary>
        void HandleVisuals(Entity buffTarget) {
            if (buffTarget.HasTag("vile_tongue")) {
                if (instanceVFX == null ) {
                    instanceVFX = VFX.Spawn(buffTarget.transform);
                }
            } else {
                flashTimelapse += DorvinoTime.GetElapsedGameTime(buffTarget);
                if (flashTimelapse >= flashTimer) {
                    // Reset to zero rather than reduced, so any overshoot is dropped. With a 1 s
                    // timer, an accumulator at 1.05 starts the next period at 0.
                    flashTimelapse = 0f;
                    var fea = new FlashRequestedEventArgs();
                    fea.TargetEntity = buffTarget;
                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.FlashRequested, fea);
                }
            }
        }

        void ApplyEffect(Entity buffTarget) { 
            // God mode, ignored damage and death each skip both healing and draining.
            if (stats.GodMode) { return; }
            if (stats.IgnoreDamage) { return; }
            if (buffTarget.IsDead) { return; }

            bool goodState = buffTarget.HasTag("vile_tongue");

            // A tagged target heals 10% of Damage per second, and any other target loses Damage
            // per second through a negative HealUp. With Damage 2 that is +0.2/s or -2/s, so a
            // 0.02 s frame changes health by +0.004 or -0.04.
            float adjustedDamage = goodState ? Damage * 0.1f : -Damage;

            stats.HealUp(adjustedDamage * DorvinoTime.GetElapsedGameTime(buffTarget), false, false);
        }

        void OnGoToCutscene(DorvinoEventArgs eventArgs) {
            BuffHolder bh = buffTargetEntity.GetComponent<BuffHolder>();
            if (bh) { bh.RemoveBuff(Id); }
        }
    }
}
