/*
 * A serializable set of on-hit status chances. Each status has an inspector value from 0 to 100
 * for normal hits and another for powershots, plus a list of extra buffs, and stun also has a
 * duration. Combine merges another set into this one so several sources can stack: chances add,
 * buff lists are appended and the stun duration takes the larger value. As a struct it is copied
 * by value, so Combine changes only the variable or field it is called on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.behaviours;

namespace dorvino.code.game.combat.datatypes
{
    /// <summary>
    /// Being serializable, the struct can be edited inline in the inspector wherever it is used as
    /// a field.
    /// </summary>
    [Serializable]
    public struct OnHitEffects
    {
        // FIRE:
        [Range(0, 100)]
        public float ChanceToSetOnFire;

        /// <summary>
        /// These are the extra buffs tied to setting a target on fire. Combine creates the list if
        /// it is null and appends the other set's entries.
        /// </summary>
        public List<buffs.Buff> SetOnFireSecondaryEffects;

        /// <summary>
        /// The powershot chance is kept separate from the normal chance, and Combine sums it on its
        /// own.
        /// </summary>
        [Range(0, 100)]
        public float ChanceToSetOnFirePowershot;

        // POISON:
        [Range(0, 100)]
        public float ChanceToPosion;

        /// <summary>
        /// The field names keep their spelling as written; Combine and any readers must use the
        /// same names.
        /// </summary>
        public List<buffs.Buff> PosionSecondaryEffects;

        [Range(0, 100)]
        public float ChanceToPosionPowershot;

        // BLEED:
        [Range(0, 100)]
        public float ChanceToBleed;

        public List<buffs.Buff> BleedSecondaryEffects;

        [Range(0, 100)]
        public float ChanceToBleedPowershot;

        // LIGHTNING:
        [Range(0, 100)]
        public float ChanceToLightning;

        public List<buffs.Buff> LightningSecondaryEffects;

        [Range(0, 100)]
        public float ChanceToLightningOnPowershot;

        // CHAIN LIGHTNING:
        [Range(0, 100)]
        public float ChanceForChainLightning;

        public List<buffs.Buff> ChainLightningSecondaryEffects;

        [Range(0, 100)]
        public float ChanceForChainLightningPowershot;

        // STUN:
        [Range(0, 100)]
        public float ChanceToStun;

        public List<buffs.Buff> StunSecondaryEffects;

        [Range(0, 100)]
        public float ChanceToStunOnPowershot;

        /// <summary>
        /// This is not a chance. Combine keeps the longer of the two durations instead of adding
        /// them, so 1.5 and 2 give 2.
        /// </summary>
        public float StunDuration;

        // ENRAGE:
        [Range(0, 100)]
        public float ChanceToEnrage;

        public List<buffs.Buff> EnrageSecondaryEffects;

        [Range(0, 100)]
        public float ChanceToEnrageOnPowershot;

        // CONFUSE:
        [Range(0, 100)]
        public float ChanceToConfuse;

        public List<buffs.Buff> ConfuseSecondaryEffects;

        [Range(0, 100)]
        public float ChanceToConfuseOnPowershot;

        // BEFRIEND:
        [Range(0, 100)]
        public float ChanceToBefriend;

        public List<buffs.Buff> BefriendSecondaryEffects;

        [Range(0, 100)]
        public float ChanceToBefriendOnPowershot;

        // FEAR:
        [Range(0, 100)]
        public float ChanceToApplyFear;

        public List<buffs.Buff> FearSecondaryEffects;

        [Range(0, 100)]
        public float ChanceToApplyFearOnPowershot;

        /// <summary>
        /// Merges each status in turn: poison, lightning, fire, bleed, chain lightning, stun,
        /// enrage, confuse, befriend and fear. The other set is read only, and every field of this
        /// set is updated in place.
        /// </summary>
        public void Combine(OnHitEffects other)
        {
            // Chances add without clamping, so 20 and 15 give 35, and 60 and 60 give 120 even
            // though the inspector limits each field to 100.
            ChanceToPosion += other.ChanceToPosion;
            ChanceToPosionPowershot += other.ChanceToPosionPowershot;

            // A default struct has null lists, so each list is created before anything is appended
            // to it.
            if (PosionSecondaryEffects == null)
            {
                PosionSecondaryEffects = new List<buffs.Buff>();
            }

            // The other set's entries are appended without checking for duplicates, so the same
            // buff can appear several times after repeated merges.
            PosionSecondaryEffects.AddRange(other.PosionSecondaryEffects);

            ChanceToLightning += other.ChanceToLightning;
            ChanceToLightningOnPowershot += other.ChanceToLightningOnPowershot;

            if (LightningSecondaryEffects == null)
            {
                LightningSecondaryEffects = new List<buffs.Buff>();
            }

            LightningSecondaryEffects.AddRange(other.LightningSecondaryEffects);

            ChanceToSetOnFire += other.ChanceToSetOnFire;
            ChanceToSetOnFirePowershot += other.ChanceToSetOnFirePowershot;

            if (SetOnFireSecondaryEffects == null)
            {
                SetOnFireSecondaryEffects = new List<buffs.Buff>();
            }

            SetOnFireSecondaryEffects.AddRange(other.SetOnFireSecondaryEffects);

            ChanceToBleed += other.ChanceToBleed;
            ChanceToBleedPowershot += other.ChanceToBleedPowershot;

            if (BleedSecondaryEffects == null)
            {
                BleedSecondaryEffects = new List<buffs.Buff>();
            }

            BleedSecondaryEffects.AddRange(other.BleedSecondaryEffects);

            ChanceForChainLightning += other.ChanceForChainLightning;
            ChanceForChainLightningPowershot += other.ChanceForChainLightningPowershot;

            if (ChainLightningSecondaryEffects == null)
            {
                ChainLightningSecondaryEffects = new List<buffs.Buff>();
            }

            ChainLightningSecondaryEffects.AddRange(other.ChainLightningSecondaryEffects);

            ChanceToStun += other.ChanceToStun;
            ChanceToStunOnPowershot += other.ChanceToStunOnPowershot;
            // Stun is the only status whose extra value is merged by taking the maximum rather
            // than by adding.
            StunDuration = Math.Max(StunDuration, other.StunDuration);

            if (StunSecondaryEffects == null)
            {
                StunSecondaryEffects = new List<buffs.Buff>();
            }

            StunSecondaryEffects.AddRange(other.StunSecondaryEffects);

            ChanceToEnrage += other.ChanceToEnrage;
            ChanceToEnrageOnPowershot += other.ChanceToEnrageOnPowershot;
            if (EnrageSecondaryEffects == null)
            {
                EnrageSecondaryEffects = new List<buffs.Buff>();
            }

            EnrageSecondaryEffects.AddRange(other.EnrageSecondaryEffects);

            ChanceToConfuse += other.ChanceToConfuse;
            ChanceToConfuseOnPowershot += other.ChanceToConfuseOnPowershot;
            if (ConfuseSecondaryEffects == null)
            {
                ConfuseSecondaryEffects = new List<buffs.Buff>();
            }

            ConfuseSecondaryEffects.AddRange(other.ConfuseSecondaryEffects);

            ChanceToBefriend += other.ChanceToBefriend;
            ChanceToBefriendOnPowershot += other.ChanceToBefriendOnPowershot;
            if (BefriendSecondaryEffects == null)
            {
                BefriendSecondaryEffects = new List<buffs.Buff>();
            }

            BefriendSecondaryEffects.AddRange(other.BefriendSecondaryEffects);

            ChanceToApplyFear += other.ChanceToApplyFear;
            ChanceToApplyFearOnPowershot += other.ChanceToApplyFearOnPowershot;
            if (FearSecondaryEffects == null)
            {
                FearSecondaryEffects = new List<buffs.Buff>();
            }

            FearSecondaryEffects.AddRange(other.FearSecondaryEffects);
        }
    }
}
