/*
 * Heals the target over the Buff's lifetime, or all at once, and ends itself once the heal pool in
 * Amount is spent. OnApply derives idealRate from Amount and the lifetime. Each Update then heals
 * by one of three modes, and CheckExpired reports Amount <= 0. Amount is drawn down at runtime, so
 * the configured value is consumed by use.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;


namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Regenerate Health")]
    class RegenerateHealth : BuffEffect {

        public float Amount = 1;
        public bool ApplyPerSecond = false;
        [FMODUnity.EventRef]
        public string SFXSoundID;
        public GameObject VFX;
        public bool RegenerateOnlyWillpower = false;
        public bool AffectedByVileTongueTalisman;

        protected CharacterStats stats;
        protected Buff buff;
        protected float time;
        protected float idealRate;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, global::dorvino.code.engine.Entity other, HitResultsEventArgs hitResults) {
            if (eventId == BuffEvent.Update) {
                // Per-second mode heals Amount per second of game time and never reduces Amount.
                // CheckExpired therefore stays false unless Amount starts at zero or below.
                if (ApplyPerSecond) {
                    if (idealRate != 0) {
                        ApplyHeal(Amount * buffTarget.GetElapsedGameTime());
                    }
                } else if(time == 0) {
                    ApplyHeal(idealRate);
                    Amount = 0;
                } else {
                    // Example: Amount 30 over a 10 second lifetime gives idealRate 3. A 0.02 s
                    // frame heals 0.06 and leaves Amount at 29.94.
                    float healthToAdd = idealRate * buffTarget.GetElapsedGameTime();
                    ApplyHeal(healthToAdd);
                    Amount -= healthToAdd;
                }              
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }

        void ApplyHeal(float h) {
            if (h > 0) {
                stats.HealUp(h,false, RegenerateOnlyWillpower );                
            }
        }

        public override bool CheckExpired() {
            return Amount <= 0;
        }

		public override void OnApply( Entity buffTarget, float buffDuration ) {
            // With the talisman flag set and the tag present, sound and VFX are skipped and
            // idealRate is forced to 0, so nothing is healed. Outside ApplyPerSecond, the buff
            // also expires on its first Update.
            bool vileTongue = AffectedByVileTongueTalisman && buffTarget.HasTag( "vile_tongue" );

            if( !vileTongue ) {
                DorvinoAudioHelper.TryPlaySoundWithID( SFXSoundID, buffTarget.gameObject, true, true );
            }

            if(VFX && !vileTongue) {
                VFX.Spawn(buffTarget.transform);
            }
            stats = buffTarget.GetComponent<CharacterStats>();
            buff = GetComponent<Buff>();
            time = vileTongue ? 0 : buff.Lifetime;
            idealRate = time != 0 ? Amount / time : Amount;
            idealRate = vileTongue ? 0 : idealRate;

            base.OnApply(buffTarget, buffDuration );
        }

        public override void OnRemoved( Entity buffTarget ) {
            // RegenerateHealthLoop treats a null stats as a signal to recycle its VFX.
            stats = null;
            base.OnRemoved(buffTarget );
        }
    }   
}
