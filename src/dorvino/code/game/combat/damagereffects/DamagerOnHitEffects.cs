/*
 * Rolls nine independent chances on every hit: poison, fire, bleed, lightning, stun, enrage,
 * confuse, befriend and fear. Each chance is read from the OnHitEffects settings object, in its
 * powershot variant when attackData.Powershot is set and its normal variant otherwise. Stun posts
 * a stunned event and then adds its secondary buffs. Every other effect looks up one buff by id in
 * the content library and adds it, then adds its own list of secondary buffs, to the target's
 * BuffHolder. Because the rolls are independent, one hit can trigger several effects. Apply runs
 * them in a fixed order, which is the order the buffs are added.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagereffects
{
    class DamagerOnHitEffects : DamagerEffect
    {
        /// <summary>
        /// Source of every chance, the stun duration and all secondary buff lists used here.
        /// </summary>
        public OnHitEffects OnHitEffects;

        public override void Apply(Entity target,
                                   AttackData attackData,
                                   Vector2 direction,
                                   AttackValues damageValues,
                                   DamagerAttackScript damager)
        {
            // Each effect first picks its chance by the powershot flag, then rolls it in its own
            // helper.
            var secondaryPosionChance = attackData.Powershot ? OnHitEffects.ChanceToPosionPowershot : OnHitEffects.ChanceToPosion;
            TryToPoison(secondaryPosionChance, target);

            var secondarySetOnFire = attackData.Powershot ? OnHitEffects.ChanceToSetOnFirePowershot : OnHitEffects.ChanceToSetOnFire;
            TryToSetOnFire(secondarySetOnFire, target);

            var secondaryBleed = attackData.Powershot ? OnHitEffects.ChanceToBleedPowershot : OnHitEffects.ChanceToBleed;
            TryToBleed(secondaryBleed, target);

            // The lightning pair reads ChanceForChainLightningPowershot against ChanceToLightning,
            // so those two settings fields drive this roll.
            var secondaryLightning = attackData.Powershot ? OnHitEffects.ChanceForChainLightningPowershot : OnHitEffects.ChanceToLightning;
            TryToLightning(secondaryLightning, target);

            // The stun duration does not change with the powershot flag; only the chance does.
            var secondaryStun = attackData.Powershot ? OnHitEffects.ChanceToStunOnPowershot : OnHitEffects.ChanceToStun;
            TryToStun(secondaryStun, target, OnHitEffects.StunDuration);

            var secondaryEnrage = attackData.Powershot ? OnHitEffects.ChanceToEnrageOnPowershot : OnHitEffects.ChanceToEnrage;
            TryToEnrage(secondaryEnrage, target);

            var secondaryConfuse = attackData.Powershot ? OnHitEffects.ChanceToConfuseOnPowershot : OnHitEffects.ChanceToConfuse;
            TryToConfuse(secondaryConfuse, target);

            var secondaryBefriend = attackData.Powershot ? OnHitEffects.ChanceToBefriendOnPowershot : OnHitEffects.ChanceToBefriend;
            TryToBefriend(secondaryBefriend, target);

            var secondaryFear = attackData.Powershot ? OnHitEffects.ChanceToApplyFearOnPowershot : OnHitEffects.ChanceToApplyFear;
            TryToApplyFear(secondaryFear, target);
        }

        /// <summary>
        /// Unlike the other helpers, a stun adds no primary buff. The event is posted even when the
        /// target has no BuffHolder, and only the secondary buffs depend on one.
        /// </summary>
        void TryToStun(float chanceToStun, Entity target, float duration)
        {
            if (!MathHelpers.Chance100(chanceToStun))
                return;

            target.PostSelfEvent(DorvinoEvents.StunnedEvent, new StunnedEventArgs()
            {
                Duration = duration
            });

            var holder = target.GetComponent<BuffHolder>();
            // Comparing to true uses UnityEngine.Object's implicit bool conversion, which is false
            // for a missing or destroyed component; the buffs are then skipped without error.
            if (holder == true)
            {
                foreach (var added in OnHitEffects.StunSecondaryEffects)
                {
                    holder.AddBuff(added, null);
                }
            }
        }

        /// <summary>
        /// A failed roll returns before the library lookup, so misses cost only the roll.
        /// </summary>
        void TryToPoison(float chanceToPosion, Entity target)
        {
            if (!MathHelpers.Chance100(chanceToPosion))
                return;

            // The buff is fetched by id only after a successful roll.
            var buffPoison = Globals.Instance.ContentLibrary.Buffs.GetById("buff_poison_damage_over_time");

            var holder = target.GetComponent<BuffHolder>();
            if (holder == true)
            {
                // The primary buff is added before its secondary list. With no BuffHolder, neither
                // is added.
                holder.AddBuff(buffPoison, null);

                foreach (var added in OnHitEffects.PosionSecondaryEffects)
                    holder.AddBuff(added, null);
            }
        }

        /// <summary>
        /// Same roll, lookup and add sequence as poison, using the bleeding buff and
        /// BleedSecondaryEffects.
        /// </summary>
        void TryToBleed(float chanceToBleed, Entity target)
        {
            if (!MathHelpers.Chance100(chanceToBleed))
                return;

            var bleedingBuff = Globals.Instance.ContentLibrary.Buffs.GetById("buff_bleeding_damage_over_time");

            var holder = target.GetComponent<BuffHolder>();
            if (holder == true)
            {
                holder.AddBuff(bleedingBuff, null);

                foreach (var added in OnHitEffects.BleedSecondaryEffects)
                    holder.AddBuff(added, null);
            }
        }

        /// <summary>
        /// Same sequence, using the lightning damage-over-time buff and LightningSecondaryEffects.
        /// </summary>
        void TryToLightning(float chanceToLightning, Entity target)
        {
            if (!MathHelpers.Chance100(chanceToLightning))
                return;

            var buffLightning = Globals.Instance.ContentLibrary.Buffs.GetById("buff_lightning_damage_over_time");

            var holder = target.GetComponent<BuffHolder>();
            if (holder == true)
            {
                holder.AddBuff(buffLightning, null);

                foreach (var added in OnHitEffects.LightningSecondaryEffects)
                    holder.AddBuff(added, null);
            }
        }

        /// <summary>
        /// Same sequence, using the fire buff and SetOnFireSecondaryEffects.
        /// </summary>
        void TryToSetOnFire(float chanceToSetOnFire, Entity target)
        {
            if (!MathHelpers.Chance100(chanceToSetOnFire))
                return;

            var buffFireDot = Globals.Instance.ContentLibrary.Buffs.GetById("buff_fire_damage_over_time");

            var holder = target.GetComponent<BuffHolder>();
            if (holder == true)
            {
                holder.AddBuff(buffFireDot, null);

                foreach (var added in OnHitEffects.SetOnFireSecondaryEffects)
                    holder.AddBuff(added, null);
            }
        }

        /// <summary>
        /// Same sequence, using the enraged buff and EnrageSecondaryEffects.
        /// </summary>
        void TryToEnrage(float chanceToToEnrage, Entity target)
        {
            if (!MathHelpers.Chance100(chanceToToEnrage))
                return;

            var buff = Globals.Instance.ContentLibrary.Buffs.GetById("buff_enraged");

            var holder = target.GetComponent<BuffHolder>();
            if (holder == true)
            {
                holder.AddBuff(buff, null);

                foreach (var added in OnHitEffects.EnrageSecondaryEffects)
                    holder.AddBuff(added, null);
            }
        }

        /// <summary>
        /// Same sequence, using the confuse buff and ConfuseSecondaryEffects.
        /// </summary>
        void TryToConfuse(float chanceToConfuse, Entity target)
        {
            if (!MathHelpers.Chance100(chanceToConfuse))
                return;

            var buff = Globals.Instance.ContentLibrary.Buffs.GetById("buff_confuse");

            var holder = target.GetComponent<BuffHolder>();
            if (holder == true)
            {
                holder.AddBuff(buff, null);

                foreach (var added in OnHitEffects.ConfuseSecondaryEffects)
                    holder.AddBuff(added, null);
            }
        }

        /// <summary>
        /// Same sequence, using the friendly buff and BefriendSecondaryEffects.
        /// </summary>
        void TryToBefriend(float chanceToBefriend, Entity target)
        {
            if (!MathHelpers.Chance100(chanceToBefriend))
                return;

            var buff = Globals.Instance.ContentLibrary.Buffs.GetById("buff_friendly");

            var holder = target.GetComponent<BuffHolder>();
            if (holder == true)
            {
                holder.AddBuff(buff, null);

                foreach (var added in OnHitEffects.BefriendSecondaryEffects)
                    holder.AddBuff(added, null);
            }
        }

        /// <summary>
        /// Same sequence, using the feared buff and FearSecondaryEffects.
        /// </summary>
        void TryToApplyFear(float chanceToApplyFear, Entity target)
        {
            if (!MathHelpers.Chance100(chanceToApplyFear))
                return;

            var buff = Globals.Instance.ContentLibrary.Buffs.GetById("buff_feared");

            var holder = target.GetComponent<BuffHolder>();
            if (holder == true)
            {
                holder.AddBuff(buff, null);

                foreach (var added in OnHitEffects.FearSecondaryEffects)
                    holder.AddBuff(added, null);
            }
        }
    }
}
