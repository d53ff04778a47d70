/*
 * Plays a sound on the hit target, then makes two independent percent rolls: one to buff the
 * attacking entity and one to buff the target. The self roll needs a source entity with a
 * BuffHolder, and the target roll needs a target with one. Either buff can land without the other.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.combat.damagereffects
{
    [CreateAssetMenu(menuName = "Dorvino/Damager Effects/Apply buff on annoying bell sound")]
    internal class DamagerAnnoyingBellEnrage : DamagerEffect
    {
        
        [FMODUnity.EventRef] public string OnHitSound;

        /// <summary>
        /// Only the self chance is limited to 1..100 in the inspector; the other chance has no
        /// range attribute.
        /// </summary>
        [Range(1, 100)]
        public float ChanceToApplyOnSelf = 10f;
        public float ChanceToApplyOnOther = 10f;

        [Header("Buffs to be applied")]
        public Buff SelfBuff;
        public Buff OtherBuff;

        public override void Apply(Entity target, AttackData attackData, Vector2 direction, AttackValues damageValues, DamagerAttackScript damager)
        {
            // Sound plays before the null checks, so it is skipped when there is no target.
            if (target != null)
            {
                DorvinoAudioHelper.TryPlaySoundWithID(OnHitSound, target.transform);
            }

            // Without a source entity nothing is buffed, not even the target.
            if (attackData.SourceEntity == null)
            {
                return;
            }
            
            var sourceBuffHolder = attackData.SourceEntity.GetComponent<BuffHolder>();
            if (sourceBuffHolder != null)
            {
                if (MathHelpers.Chance100(ChanceToApplyOnSelf))
                {
                    sourceBuffHolder.AddBuff(SelfBuff);
                }
            }
         
            // This check comes after the self buff, so a hit with no target can still buff the
            // source.
            if (target == null)
            {
                return;
            }
            
            var targetBuffHolder = target.GetComponent<BuffHolder>();
            if (targetBuffHolder != null)
            {
                if(MathHelpers.Chance100(ChanceToApplyOnOther))
                {
                    targetBuffHolder.AddBuff(OtherBuff);
                }
            }
        }
    }
}
