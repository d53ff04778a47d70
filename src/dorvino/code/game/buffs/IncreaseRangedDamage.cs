/*
 * Adds a flat pure-damage hit on top of primary-weapon ranged hits made by the buffed entity, and
 * plays an optional sound at the attacker.
 */
namespace dorvino.code.game.buffs
{
    using FMODUnity;
    using UnityEngine;
    using dorvino.code.engine;
    using dorvino.code.game.behaviours;
    using dorvino.code.game.combat;
    using dorvino.code.game.gameplay;
    using dorvino.code.game.scriptableobjects.crafting;
    using dorvino.code.game.utils;

    [AddComponentMenu("Dorvino/Buffs/Buff - Add Buff on Event")]
    class IncreaseRangedDamage : BuffEffect
    {
        public float ExtraRangedDamage = 5;
        [EventRef]
        public string OnHitSound;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (eventId ==  BuffEvent.HasHitOther)
            {
                // All five conditions must hold: a struck entity, hit results, not melee, a known
                // attacker and the Primary weapon type. Any other hit passes straight to the base
                // handler.
                if (other != null && hitResults != null && !hitResults.IsMelee && hitResults.Attacker != null && hitResults.WeaponType == WeaponType.Primary)
                {
                    // Extra damage is dealt from buffTarget to the struck entity and labelled with
                    // this GameObject's name.
                    CombatRules.DealPureDamage(buffTarget, other, ExtraRangedDamage, default, default, false, null, false, false, this.gameObject.name);
                    DorvinoAudioHelper.TryPlaySoundWithID(OnHitSound, hitResults.Attacker.gameObject.transform, true, true);
                }
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }
    }
}
