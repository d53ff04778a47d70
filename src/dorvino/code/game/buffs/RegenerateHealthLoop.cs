/*
 * Variant of RegenerateHealth that keeps its spawned VFX alive while healing and recycles it when
 * healing stops or the buff is removed. Its OnApply replaces the parent's setup, repeating the
 * rate calculation without the vile_tongue check.
 */
using FMODUnity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Regenerate Health Loop")]
    class RegenerateHealthLoop : RegenerateHealth {
        GameObject spawnedVFX;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, global::dorvino.code.engine.Entity other, HitResultsEventArgs hitResults) {
            // The VFX is recycled once Amount is 0, once stats has been cleared by removal, or
            // once the target has no willpower and no stamina left. Healing itself still runs
            // through the parent.
            if((Amount == 0 || stats == null || stats.CurrentWillpower + stats.CurrentStamina == 0) && spawnedVFX) {
                spawnedVFX.Recycle();
                spawnedVFX = null;
            }
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);
        }

        public override void OnApply( Entity buffTarget, float buffDuration ) {
            DorvinoAudioHelper.TryPlaySoundWithID( SFXSoundID, buffTarget.gameObject, true, true );

            if(VFX) {
                spawnedVFX = VFX.Spawn(buffTarget.transform);
            }
            stats = buffTarget.GetComponent<CharacterStats>();
            buff = GetComponent<Buff>();
            time = buff.Lifetime;
            idealRate = time != 0 ? Amount / time : Amount;
        }

        public override void OnRemoved(global::dorvino.code.engine.Entity buffTarget) {
            if(spawnedVFX) {
                spawnedVFX.Recycle();
                spawnedVFX = null;
            }

            base.OnRemoved(buffTarget);
        }
    }

}
