/*
 * Keeps a character's base attributes (Body, Mind, Fate) and derives from them an array of
 * computed stats, one per Stat value, together with the live willpower and stamina pools and the
 * player's bad luck and XP. Initialize builds one RawStat per stat from the formulas in
 * GetStatValue, runs UpdateAllStats, and then fills both pools to their maxima. OnUpdate
 * recomputes everything when a modifier is added or removed, or once a second, and then pushes
 * speed and weight to MovementData. Damage, healing, stamina use, bad luck and XP all go through
 * ChangeWillpower, ChangeStamina and ChangeBadLuck, which clamp to the computed maxima. A
 * PlayerReference component gates every player-only rule, and bad luck and XP are stored on the
 * current game's player object rather than here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.components;
using dorvino.code.game.gameplay;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class CharacterStats : DorvinoBehaviour
    {
        /// <summary>
        /// These base attributes feed GetBaseStat, and every derived formula in GetStatValue reads
        /// their modified values.
        /// </summary>
        [Header("Main Stats")]
        public float Body;
        public float Mind;
        public float Fate;

        [Header("Stats Modifiers")]
        public List<StatMod> StatModifiers;

        [Header("Misc Stats")]
        public float PushbackOnAttacked;

        [Header("Real Invulnerability")]
        public bool IgnoreDamage; // Can't take any damage. No knockback, no react, no animation

        [Header("------Runtime Data-----")]
        [Header("Flags (Runtime only)")]
        public bool IsHurtboxDisabled;
        /// <summary>
        /// DealDamage passes this to ChangeWillpower, which then leaves willpower at 1 instead of
        /// calling KillMe.
        /// </summary>
        public bool GodMode;
        public bool IsInvisible;
        public bool IsUnderground;

        /// <summary>
        /// Both pools start at their maxima in Initialize and are clamped to [0, max] by
        /// ChangeStamina and ChangeWillpower.
        /// </summary>
        [Header("Dynamic Stats (Runtime only)")]
        public float CurrentStamina;
        public float CurrentWillpower;

        [Header("Derived Stats (Debug purpose only)")]
        public float DebugBody;
        public float DebugMind;
        public float DebugFate;
        public float DebugMaxHP;
        public float DebugMaxStamina;
        public float DebugMaxLuck;
        public float DebugStaminaRecoveringRate;
        public float DebugBaseDamage;
        public float DebugSpeed;
        public float DebugResistance;
        public float DebugWeight;
        public float DebugAttackSpeed;
        public float DebugCriticalChance;
        public float DebugBuyPriceMultiplier;
        public float DebugSellPriceMultiplier;

        [Header("Max Stats Values")]
        public float MaxSpeed;

        [Header("Is This a Human Player?")]
        public bool isHumanPlayer;

        private bool isDirty = true;
        private float dirtyTimeout = 1f; // we need to recompute stats every X seconds, since there are acquired stats like BadLuck
        /// <summary>
        /// Both arrays are allocated with Stat.Num entries in Initialize, so the indexer,
        /// ComputeStat and GetStatValue need Initialize to have run first.
        /// </summary>
        private float[] ComputedStats;
        private RawStat[] RawStats;

        // Only available on entities that have them
        private MovementData movementData;
        private CombatMoves combatMoves;

        // Player specific ref; Note! Accessible through PlayerRefComponent only on the holder GO (Components GO); Not on the parent GO Entity!
        protected PlayerReference playerRef;

        // debug funcs
        [ContextMenu("Debug Derived")]
        public void DebugDerivedStats()
        {
            // Initialize reallocates the arrays and refills willpower and stamina to max, so using
            // this at runtime also resets both pools.
            Initialize();
            UpdateAllStats();
        }

        #region Stat Accessors

        /// <summary>
        /// Reads the same values as WillpowerRatio: current willpower divided by the computed
        /// MaxWillpower.
        /// </summary>
        public float HealthRatio { get { return CurrentWillpower / this[Stat.MaxWillpower]; } }
        public float WillpowerRatio { get { return CurrentWillpower / this[Stat.MaxWillpower]; } }
        public float StaminaRatio { get { return CurrentStamina / this[Stat.MaxStamina]; } }
        /// <summary>
        /// Clamped to 0..1; for example, 30 bad luck against a MaxBadLuck of 50 gives 0.6.
        /// </summary>
        public float BadLuckRatio { get { return Mathf.Clamp01(this.CurrentBadLuck / this[Stat.MaxBadLuck]); } }
        public float MaxBadLuck { get { return this[Stat.MaxBadLuck]; } }
        public float XPRatio { get { return this.CurrentXP / this[Stat.MaxXP]; } }
        /// <summary>
        /// Counts both pools together, so willpower counts as spendable stamina here.
        /// </summary>
        public float UseableStamina { get { return CurrentStamina + CurrentWillpower; } }
        public bool IsUnlucky { get { return this.CurrentBadLuck >= this[Stat.MaxBadLuck]; } }
        /// <summary>
        /// True only at exactly zero; ChangeBadLuck floors at 1 unless canReachZero is set, so only
        /// DecreaseBadLuck with that flag or ClearBadLuck can make it true.
        /// </summary>
        public bool IsLucky { get { return this.CurrentBadLuck == 0.0f; } }

        // Convenience props
        public float CurrentXP
        {
            get
            {
                if (!playerRef)
                    return 0.0f;

                return DorvinoGame.CurrentGame.Player.XP;
            }
            set
            {
                if (playerRef)
                    DorvinoGame.CurrentGame.Player.XP = value;
            }
        }
        /// <summary>
        /// Stored on the player object like XP; non-player characters always read 0 and their
        /// writes are ignored.
        /// </summary>
        public float CurrentBadLuck
        {
            get
            {
                if (!playerRef)
                    return 0.0f;

                return DorvinoGame.CurrentGame.Player.BadLuck;
            }
            set
            {
                if (playerRef)
                    DorvinoGame.CurrentGame.Player.BadLuck = value;
            }
        }

        /// <summary>
        /// Returns the cached value from the last computation and triggers no recompute.
        /// </summary>
        public float this[Stat index]
        {
            get
            {
                return ComputedStats[(int)index];
            }
        }

        /// <summary>
        /// The written value lasts only until UpdateAllStats overwrites every entry, which happens
        /// on the next dirty OnUpdate or at most about a second later through the timeout.
        /// </summary>
        public void OverrideStatWithValue(Stat stat, float newValue)
        {
            ComputedStats[(int)stat] = newValue;
        }

        #endregion
        // ---------------------------------------------------------------------
        // ---------------------------------------------------------------------
        #region Stat Modifiers

        public void ComputeStat(Stat stat)
        {
            RawStats[(int)stat].Reset(GetStatValue(stat));
            ApplyStatModifiers(stat);

            ComputedStats[(int)stat] = RawStats[(int)stat].ComputeValue();
        }

        /// <summary>
        /// The character is marked dirty even when the id already exists; in that case the existing
        /// mod keeps its old multiplier and bonus.
        /// </summary>
        public void AddStatMod(string id, Stat stat, float multiplier = 1.0f, float bonus = 0.0f)
        {
            isDirty = true;
            if (HasStatMod(id) == null)
            {
                StatMod newMod = new StatMod() { Source_id = id, Stat = stat, Multiplier = multiplier, Bonus = bonus };
                StatModifiers.Add(newMod);
            }
        }

        /// <summary>
        /// A linear scan that returns the first modifier with this Source_id, or null.
        /// </summary>
        public StatMod HasStatMod(string id)
        {
            foreach (StatMod mod in StatModifiers)
            {
                if (mod.Source_id == id)
                    return mod;
            }
            return null;
        }

        /// <summary>
        /// Scans from the end and removes only the last entry with this id; the character is marked
        /// dirty even if nothing matched.
        /// </summary>
        public void RemoveStatMod(string id)
        {
            isDirty = true;
            for (int i = StatModifiers.Count - 1; i >= 0; --i)
            {
                if (StatModifiers[i].Source_id == id)
                {
                    StatModifiers.RemoveAt(i);
                    return;
                }
            }
        }

        #endregion
        // ---------------------------------------------------------------------
        // ---------------------------------------------------------------------
        public override void GetReferences()
        {
            // Any of these can be null on entities that lack the component, which is why PushStats
            // and DealDamage test them.
            movementData = GetComponent<MovementData>();
            combatMoves = GetComponent<CombatMoves>();
            playerRef = GetComponent<PlayerReference>();
        }

        /// <summary>
        /// RawStats is allocated empty before the loop, so GetStatValue falls back to base values
        /// for any of Body, Mind and Fate whose RawStat is not built yet.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            RawStats = new RawStat[(int)Stat.Num];
            ComputedStats = new float[(int)Stat.Num];

            for (int i = 0; i < (int)Stat.Num; ++i)
            {
                // Each RawStat starts with multiplier 1 and bonus 0, so before modifiers are
                // applied it holds the plain formula value.
                RawStats[i] = new RawStat(GetStatValue((Stat)i), 1.0f, 0.0f);
            }
            isDirty = true;

            // The maxima must include modifiers before both pools are filled to them below.
            UpdateAllStats();

            CurrentWillpower = this.ComputedStats[(int)Stat.MaxWillpower];
            CurrentStamina = this.ComputedStats[(int)Stat.MaxStamina];
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // CriticalChance depends on BadLuckRatio, which changes without marking the character
            // dirty, so this timer forces a full recompute at least once a second.
            dirtyTimeout -= DorvinoTime.GetElapsedTime();
            if (dirtyTimeout < 0f)
            {
                dirtyTimeout = 1f;
                isDirty = true;
            }

            if (isDirty)
            {
                UpdateAllStats();
                isDirty = false;
            }

            // Runs every frame, even when nothing was recomputed, so MovementData always holds the
            // cached speed and weight.
            PushStats();
        }

        public void PushStats()
        {
            if (movementData != null)
            {
                movementData.SetSpeed(ComputedStats[(int)Stat.Speed]);
                movementData.SetWeight(ComputedStats[(int)Stat.Weight]);
            }
        }

        /// <summary>
        /// Modifiers combine through RawStat.ApplyModifiers in list order. The pool clamps below
        /// read this[...], which is the value from the previous computation, because ComputedStats
        /// is written only after this method returns.
        /// </summary>
        private void ApplyStatModifiers(Stat stat)
        {
            for (int i = 0; i < StatModifiers.Count; ++i)
            {
                StatMod mod = StatModifiers[i];
                if (mod.Stat == stat)
                    RawStats[(int)stat].ApplyModifiers(mod.Multiplier, mod.Bonus);
            }

            // compute current stamina
            if (stat == Stat.MaxStamina)
                this.CurrentStamina = Mathf.Clamp(this.CurrentStamina, 0, this[Stat.MaxStamina]);

            // compute willpower stamina
            if (stat == Stat.MaxWillpower || stat == Stat.Mind)
                this.CurrentWillpower = Mathf.Clamp(this.CurrentWillpower, 0, this[Stat.MaxWillpower]);
        }

        /// <summary>
        /// Body and Mind of a player add the saved bonus plus 2 in story mode, and Fate adds only
        /// its bonus; any other stat returns 0. Example: Body 3 with BodyBonus 1 in story mode
        /// gives 6.
        /// </summary>
        private float GetBaseStat(Stat stat)
        {
            switch (stat)
            {
                case Stat.Body:
                    {
                        var retVal = this.Body;
                        if(playerRef)
                        {
                            retVal += DorvinoGame.CurrentGame.Player.BodyBonus;
                            if (DorvinoGame.CurrentDifficulty == DifficultyMode.StoryMode)
                            {
                                retVal += 2.0f;
                            }
                        }
                        return retVal;
                    }
                case Stat.Mind:
                    {
                        var retVal = this.Mind;
                        if (playerRef)
                        {
                            retVal += DorvinoGame.CurrentGame.Player.MindBonus;
                            if (DorvinoGame.CurrentDifficulty == DifficultyMode.StoryMode)
                            {
                                retVal += 2.0f;
                            }
                        }
                        return retVal;
                    }
                case Stat.Fate:
                    {
                        var retVal = this.Fate;
                        if (playerRef)
                            retVal += DorvinoGame.CurrentGame.Player.FateBonus;
                        return retVal;
                    }
            }

            return 0.0f;
        }

        // Note!!! Checks for ComputedStats index greater than 2 must be explicitly made, to avoid stack overflow!
        public float GetStatValue(Stat stat)
        {
            // When the RawStats for Body, Mind and Fate exist, the modified values are used;
            // during the first Initialize pass they are still null, so the base values stand in.
            float b = RawStats[(int)Stat.Body] == null ? GetBaseStat(Stat.Body) : RawStats[(int)Stat.Body].ComputeValue();
            float m = RawStats[(int)Stat.Mind] == null ? GetBaseStat(Stat.Mind) : RawStats[(int)Stat.Mind].ComputeValue();
            float f = RawStats[(int)Stat.Fate] == null ? GetBaseStat(Stat.Fate) : RawStats[(int)Stat.Fate].ComputeValue();

            switch (stat)
            {
                // The base attributes return their unmodified base value; modifiers are applied
                // later through RawStats.
                case Stat.Body:       return GetBaseStat(Stat.Body);
                case Stat.Mind:       return GetBaseStat(Stat.Mind);
                case Stat.Fate:       return GetBaseStat(Stat.Fate);
                
                // Example: Mind 2 gives MaxWillpower 10 + 40 = 50; Body 1 gives MaxStamina 30;
                // Fate 1 gives MaxBadLuck 50.
                case Stat.MaxWillpower:     return 10.0f + m * 20.0f;
                case Stat.MaxStamina:       return 10.0f + b * 20.0f;
                case Stat.MaxBadLuck:       return 25.0f + f * 25.0f;

                // Non-player characters in story mode lose the flat 5 and scale at 3 per Body
                // point. Example: Body 2, Fate 1 gives 7 there and 16 in every other case.
                case Stat.Damage:           {
                                                if (playerRef == null)
                                                {
                                                    if (DorvinoGame.CurrentDifficulty == DifficultyMode.StoryMode)
                                                    {
                                                        return 3.0f * b + f;
                                                    }
                                                    else
                                                    {
                                                        return 5.0f + 5.0f * b + f;
                                                    }
                                                }
                                                else
                                                {
                                                    return 5.0f + 5.0f * b + f;
                                                }
                                                
                                            }
                case Stat.StaminaRecoveryRate:
                    return 2.0f * (b + m);
                case Stat.XPValue:
                    return 20.0f * (b + m + f);
                case Stat.MaxXP:
                    return 1500f;

                case Stat.Weight:           return 5.0f + b * 2f;
                // Speed follows the lower of Body and Mind. Example: a player with Body 3 and Mind
                // 6 gets 3.6 + 1 = 4.6.
                case Stat.Speed:            if (playerRef)
                                            {
                                                return 3.6f + Math.Min(b, m) / 3f;
                                            }
                                            else if (DorvinoGame.CurrentDifficulty == DifficultyMode.StoryMode)
                                            {
                                                return 1.5f + Math.Min(b, m) / 3f;
                                            }
                                            else
                                            {
                                                return 3f + Math.Min(b, m) / 3f;
                                            }
                case Stat.AttackSpeed:      return 1f; // Legacy

                // Uses BadLuckRatio from the last computed MaxBadLuck. Example: Fate 2 at half bad
                // luck gives 3 - 2.5 = 0.5, and it never goes below 0.
                case Stat.CriticalChance:   return Mathf.Max(0f, (f * 1.5f - BadLuckRatio * 5f));

                case Stat.Resistance:       return 0f; // Legacy
                case Stat.IncomingDamageMultiplier: return 1f; // Legacy
                case Stat.IncomingDamageCriticalChanceBonus: return 0f; // Legacy
                case Stat.StaminaCostMultiplier: return 1f; // Legacy
                case Stat.StaminaDamagePassthroughMultiplier: return 1f; // Legacy
                case Stat.XPGainMultiplier: return 1f; // Legacy
                case Stat.MagicItemCostMultiplier: return 1f; // Legacy
                case Stat.StaminaUsePassthroughMultiplier: return 0.5f;

                case Stat.SecondaryAttackCostMultiplier:  return 1f; // Legacy
                // Scales every IncreaseBadLuck cost: 1.25 in hardcore, 0.75 in story mode, 1
                // otherwise.
                case Stat.LuckCostMultiplier: return DorvinoGame.CurrentDifficulty == DifficultyMode.HardcoreMode ? 1.25f : (DorvinoGame.CurrentDifficulty == DifficultyMode.StoryMode ? 0.75f : 1f);
                case Stat.DamagersOnHitBonus: return 0f; // Legacy
                case Stat.KopeksDropMultiplier: return 1f; // Legacy
                case Stat.BodyPartsDropMultiplier: return 1f; // Legacy
                case Stat.ProjectilesBonus: return 0f; // Legacy
                case Stat.DodgeStaminaCostMultiplier: return 1f; // Legacy
                case Stat.DodgeHitChance: return 0f; // Legacy
                case Stat.HitChance: return 1f; // Legacy
                case Stat.SprintSpeedMultiplier: return 1f; // Legacy

                case Stat.SimultaneousSpawnedHammers: return 1; // Legacy

                case Stat.IncomingMeleeDamageMultiplier: return 1f; // Legacy

                case Stat.SellPriceMultiplier:
                case Stat.BuyPriceMultiplier:
                    return 1.0f;
            }

            return 0.0f;
        }

        /// <summary>
        /// Same lookup as the indexer: the cached value, with no recompute.
        /// </summary>
        public float GetComputedStat(Stat stat)
        {
            return ComputedStats[(int)stat];
        }

        /// <summary>
        /// Body, Mind and Fate are reset and modified first so that the derived formulas read their
        /// modified values. The loop at 412 starts at 3 and treats the first three indices as the
        /// ones already handled.
        /// </summary>
        private void UpdateAllStats()
        {
            RawStats[(int)Stat.Body].Reset(GetBaseStat(Stat.Body));
            RawStats[(int)Stat.Mind].Reset(GetBaseStat(Stat.Mind));
            RawStats[(int)Stat.Fate].Reset(GetBaseStat(Stat.Fate));

            ApplyStatModifiers(Stat.Body);
            ApplyStatModifiers(Stat.Mind);
            ApplyStatModifiers(Stat.Fate);

            for (int i = 3; i < (int)Stat.Num; ++i)
            {
                // Every RawStat exists after Initialize, so this skip matters only while the array
                // is partly built.
                if (RawStats[i] == null) continue;

                RawStats[i].Reset(GetStatValue((Stat)i));
            }

            // Apply all other modifiers (Strength, Mind, Fate do not need those) - so we avoid unneeded processing
            for (int i = 0; i < StatModifiers.Count; ++i)
            {
                StatMod mod = StatModifiers[i];

                if (mod.Stat == Stat.Body || mod.Stat == Stat.Mind || mod.Stat == Stat.Fate)
                    continue;

                RawStats[(int)mod.Stat].ApplyModifiers(mod.Multiplier, mod.Bonus);
            }

            // Computed values are copied out first, so the caps below change only ComputedStats
            // and leave the RawStats untouched.
            for (int i = 0; i < (int)Stat.Num; ++i)
            {
                ComputedStats[i] = RawStats[i].ComputeValue();
            }

            if (MaxSpeed != 0)
            {
                ComputedStats[(int)Stat.Speed] = Mathf.Clamp(ComputedStats[(int)Stat.Speed], 0, MaxSpeed);
            }

            if (!isHumanPlayer)
            {
                // Example: a non-human with Body 1 and Mind 1 ends with MaxWillpower 30 + 30 = 60.
                ComputedStats[(int)Stat.MaxWillpower] += ComputedStats[(int)Stat.MaxStamina];
            }

            if (DorvinoGame.IsDevMode)
            {
                DebugBody = ComputedStats[(int)Stat.Body];
                DebugMind = ComputedStats[(int)Stat.Mind];
                DebugFate = ComputedStats[(int)Stat.Fate];
                DebugMaxHP = ComputedStats[(int)Stat.MaxWillpower];
                DebugMaxStamina = ComputedStats[(int)Stat.MaxStamina];
                DebugMaxLuck = ComputedStats[(int)Stat.MaxBadLuck];
                DebugStaminaRecoveringRate = ComputedStats[(int)Stat.StaminaRecoveryRate];
                DebugBaseDamage = ComputedStats[(int)Stat.Damage];
                DebugSpeed = ComputedStats[(int)Stat.Speed];
                DebugResistance = ComputedStats[(int)Stat.Resistance];
                DebugWeight = ComputedStats[(int)Stat.Weight];
                DebugAttackSpeed = ComputedStats[(int)Stat.AttackSpeed];
                DebugCriticalChance = ComputedStats[(int)Stat.CriticalChance];
                DebugSellPriceMultiplier = ComputedStats[(int)Stat.SellPriceMultiplier];
                DebugBuyPriceMultiplier = ComputedStats[(int)Stat.BuyPriceMultiplier];
            }
        }

        /// <summary>
        /// A regeneration event heals through HealUp without force, so it does nothing to a
        /// character at 0 willpower; the base handler runs after these branches.
        /// </summary>
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.EntityHealthRegeneration)
            {
                var args = eventArgs as HealthRegenerationEventArgs;
                HealUp(args.HealthRegenerated);
            }
            else if(eventId == DorvinoEvents.AnimationEvent)
            {
                OnAnimationEvent(eventArgs);
            }

            base.OnSelfEvent(eventId, eventArgs);
        }

        /// <summary>
        /// The animations call animation event "Hurtbox" with an int param: 1 enables the hand hurt box, 0 disables it.
        /// The animations that do not support the attack like handUp do not call this at all, hence, hurt box (and damage) is
        /// not allowed during those moments.
        /// </summary>
        private void OnAnimationEvent(DorvinoEventArgs eventArgs)
        {
            // Convert.ToBoolean maps any nonzero IntParam to true, so 1 clears IsHurtboxDisabled;
            // other animation events are ignored.
            var args = eventArgs as AnimationEventArgs;
            if (args.AnimationEvent == "Hurtbox")
            {
                IsHurtboxDisabled = !Convert.ToBoolean(args.IntParam);
            }
        }

        /// <summary>
        /// Returns the positive total taken from stamina and willpower combined. Coins may soak
        /// part of the hit first, then a front-facing shield soaks into stamina, and only the rest
        /// reaches willpower.
        /// </summary>
        public float DealDamage(float damage, bool isLethal, Entity attacker, bool forceDamage = false, float passthroughMultiplier = 1f)
        {
            if (IgnoreDamage) return 0f;

            if(!forceDamage && IsHurtboxDisabled)
            {
                return 0f;
            }

            // A character already at zero willpower takes no further unforced damage.
            if (!forceDamage && CurrentWillpower <= 0)
            {
                return 0f; // There's no need to deal more damage if he cannot be hurt at this frame
            }
            var retVal = 0f;

            // With the gold health blessing, coins may absorb part of the damage
            if(playerRef != null && DorvinoGame.CurrentGame.Player.Charms.HasBlessing("blessing_witch_gold_health") && MathHelpers.Chance01(0.6f))
            {
                // At most half the hit is paid in coins. Example: 10 damage with 3 coins removes 3
                // coins and leaves 7; the gold change is truncated to an int, so 2.5 coins become
                // -2 gold while damage still drops by 2.5.
                var negCoins = Mathf.Min(damage / 2.0f, DorvinoGame.CurrentGame.Player.NrOfCoins);
                if (negCoins > 0)
                {
                    damage -= negCoins;
                    Globals.Instance.GameActions.ChangeGold(this.entity, (int)(-negCoins));
                }
            }

            var unAbsorbedBlockDamage = damage;

            // If holding shield zaldezo - yes; If it's around; If the attack comes to the front of Zaldezo - yas which can be determined by testing angle btwn the shield direction and enemy direction - test(-1f, 0f)
            if (entity.HasAllTags("shield", "zaldezo"))
            {
                if (attacker)
                {
                    float absorbedDamage = 0.0f; // absorbed by stamina
                    Vector3 attackerDir = attacker.transform.position - this.transform.position;
                    // An angle under 90 degrees puts the attacker in the front half relative to
                    // Facing, which is what the shield blocks.
                    float attackerAngleFromShield = Vector2.Angle(attackerDir.normalized, this.movementData.Facing.normalized);

                    if(attackerAngleFromShield < 90f)
                    {
                        absorbedDamage = ChangeStamina(-damage);
                    }
                    // absorbedDamage is the negative stamina change, so retVal becomes the stamina
                    // lost. Example: 20 damage against 15 stamina gives retVal 15 and leaves 5 for
                    // willpower.
                    retVal -= absorbedDamage;
                    unAbsorbedBlockDamage -= retVal;
                }
                else
                {
                    Debug.LogErrorFormat("{0} damage had no attacker info and was not blocked by Zaldezo's shield. isLethal{1} forceDamage{2} passThrough{3}", damage, isLethal, forceDamage, passthroughMultiplier);
                }
            }

            if (unAbsorbedBlockDamage > 0)
            {
                // The caller's multiplier is combined with the StaminaDamagePassthroughMultiplier
                // stat, which defaults to 1.
                var passthruDamage = passthroughMultiplier * this[Stat.StaminaDamagePassthroughMultiplier];

                unAbsorbedBlockDamage *= passthruDamage;

                var hitWillpowerResult = ChangeWillpower(-unAbsorbedBlockDamage, isLethal, attacker, GodMode);
                retVal -= hitWillpowerResult;
            }

            return retVal;
        }

        /// <summary>
        /// Willpower is healed first, and whatever it could not take spills into stamina. Example:
        /// healing 30 with 10 willpower missing puts 20 into stamina unless onlyWillpower is set.
        /// </summary>
        public void HealUp(float amount, bool force = false, bool onlyWillpower = false)
        {
            if (!force && CurrentWillpower <= 0)
                return;

            var recoveredWillpower = ChangeWillpower(amount, true);
            var overflowHealth = amount - recoveredWillpower;

            if (overflowHealth > 0 && !onlyWillpower)
            {
                ChangeStamina(overflowHealth);
            }
        }

        /// <summary>
        /// The cost is scaled first. Normal use needs the full scaled cost; residual use needs only
        /// 1 stamina, and ChangeStamina then stops at 0, so the charge can exceed what was left.
        /// Zero or negative costs return true and change nothing.
        /// </summary>
        public bool TryUseStamina(float amount, bool includeResidualUse = false)
        {
            amount *= this[Stat.StaminaCostMultiplier];

            if (!includeResidualUse && CurrentStamina < amount)
                return false;
            else if (includeResidualUse && CurrentStamina < 1.0f)
                return false;

            if (amount > 0)
            {
                // The cost already holds StaminaCostMultiplier, so it is charged as checked.
                ChangeStamina(-amount);
                // The event carries the scaled cost, not the possibly smaller amount actually
                // removed.
                this.entity.PostSelfEvent(DorvinoEvents.StaminaUsed, new QuantityEventArgs() { Amount = amount });
            }
            return true;
        }

        /// <summary>
        /// There is no affordability check and no StaminaUsed event; the pool simply clamps at 0.
        /// </summary>
        public void UseStamina(float amount)
        {
            amount *= this[Stat.StaminaCostMultiplier];

            ChangeStamina(-amount);
        }

        public void RecoverWillpowerAndStamina(float amount)
        {
            var recoveredWillpower = ChangeWillpower(amount, true); // first we recover willpower
            var recoveredStamina = (amount - recoveredWillpower); // we get the remaining; We may have gotten 0
            ChangeStamina(recoveredStamina); // and we give it to stamina
        }

        public void RecoverStamina(float amount)
        {
            ChangeStamina(amount);
        }

        public void RecoverWillpower(float amount)
        {
            ChangeWillpower(amount, true);
        }

        /// <summary>
        /// Skips both the difficulty multiplier and the action multiplier used by IncreaseBadLuck.
        /// </summary>
        public void ForceIncreaseBadLuck(float amount)
        {
            ChangeBadLuck(amount);
        }

        /// <summary>
        /// Example: 10 bad luck for an "Item" action in hardcore, with MagicItemCostMultiplier at
        /// 1, adds 12.5.
        /// </summary>
        public void IncreaseBadLuck(float amount, string ZaldezoActionType = "Undefined")
        {
            float modifier = 1f;
            if (ZaldezoActionType == "Item")
            {
                modifier = this[Stat.MagicItemCostMultiplier];
            }
            else if (ZaldezoActionType == "SecondaryAttack")
            {
                modifier = this[Stat.SecondaryAttackCostMultiplier];
            }
            amount *= this[Stat.LuckCostMultiplier] * modifier;
            ChangeBadLuck(amount);
        }

        /// <summary>
        /// Without canReachZero the result stays at or above 1.
        /// </summary>
        public void DecreaseBadLuck(float amount, bool canReachZero = false)
        {
            ChangeBadLuck(-amount, canReachZero);
        }

        public void ClearBadLuck()
        {
            ChangeBadLuck(-this.CurrentBadLuck, true);
        }

        /// <summary>
        /// The result is clamped to [0, MaxXP], which is 1500 unless modified; the display event is
        /// posted even when there is no playerRef and the write is ignored.
        /// </summary>
        public void AddXP(float amount)
        {
            amount *= this[Stat.XPGainMultiplier];
            float dummyXP = CurrentXP + amount;
            this.CurrentXP = Mathf.Clamp(dummyXP, 0.0f, this[Stat.MaxXP]);
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.PresentXPDisplay);
        }

        public void ClearXP()
        {
            this.CurrentXP = 0.0f;
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.PresentXPDisplay);
        }

        /// <summary>
        /// The lower bound is 1 unless canReachZero is set, so any result below 1 is raised to 1.
        /// The self event carries the requested delta, not the clamped change. The hint shows only
        /// on the change that first pushes the ratio from below 1 to full.
        /// </summary>
        private void ChangeBadLuck(float delta, bool canReachZero = false)
        {
            float before = this.BadLuckRatio;

            float dummyLuck = CurrentBadLuck + delta;
            this.CurrentBadLuck = Mathf.Clamp(dummyLuck, canReachZero ? 0.0f : 1.0f, this[Stat.MaxBadLuck]);
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.BadLuckChanged);
            this.entity.PostSelfEvent(DorvinoEvents.BadLuckChanged, new QuantityEventArgs() { Amount = delta });

            if (IsUnlucky && (before < 1f))
                DorvinoEventsHelper.ShowBadLuckHint("tutorial.bad_luck.threshold_large", true, 3);
        }

        /// <summary>
        /// Returns the actual change after clamping. For a player taking damage: below 10%
        /// willpower the hit is cut to 30%, and at 15% or more a hit that would reach zero leaves 1
        /// instead; between 10% and 15% neither rule applies. Example: max 50, current 10, hit of
        /// 15 leaves 1; current 4, hit of 10 becomes 3 and also leaves 1.
        /// </summary>
        protected virtual float ChangeWillpower(float delta, bool isLethal = true, Entity attacker = null, bool godMode = false)
        {
            float before = CurrentWillpower;

            // the player gets some leniency when taking damage
            if (playerRef != null && delta < 0f)
            {
                if (WillpowerRatio < 0.1f)
                {
                    delta *= 0.3f;
                }
                if (WillpowerRatio >= 0.15 && delta <= -CurrentWillpower)
                {
                    delta = -CurrentWillpower + 1f;
                }
            }

            float newHealth = CurrentWillpower + delta;
            this.CurrentWillpower = Mathf.Clamp(newHealth, 0.0f, this[Stat.MaxWillpower]);

            if (CurrentWillpower <= 0.0f)
            {
                if (godMode)
                {
                    // in god mode, we never die
                    CurrentWillpower = 1.0f;
                }
                else
                {
                    KillMe(attacker);
                }
            }

            return CurrentWillpower - before;
        }

        /// <summary>
        /// Returns the real change after clamping to [0, MaxStamina], which callers use to carry
        /// overflow on or to count absorbed damage.
        /// </summary>
        private float ChangeStamina(float delta)
        {
            float before = CurrentStamina;

            float newStamina = CurrentStamina + (delta);
            CurrentStamina = Mathf.Clamp(newStamina, 0.0f, this[Stat.MaxStamina]);

            return (CurrentStamina - before);
        }

        /// <summary>
        /// Calls KillMe directly with no attacker, bypassing IgnoreDamage, GodMode and the hurtbox
        /// check.
        /// </summary>
        public void ForceKillEnemy()
        {
            this.KillMe(null);
        }

        /// <summary>
        /// Both pools are zeroed first. The CharacterState is read before OnDeath so that the
        /// EntityKilled event reports the state the entity had before death, with Dead used when
        /// there is no CharacterState; the self Destroyed event is posted before the persistent
        /// EntityKilled event.
        /// </summary>
        protected virtual void KillMe(Entity attacker)
        {
            CurrentWillpower = 0f;
            CurrentStamina = 0f;

            // Ignore for enemies
            if (playerRef != null)
            {
                DorvinoEventsHelper.ShakeCamera(ShakeType.Medium);
            }

            LifecycleState state = LifecycleState.Dead;
            var characterState = GetComponent<CharacterState>();
            if (characterState)
            {
                state = characterState.State;
                characterState.OnDeath(true, true);
            }

            this.entity.PostSelfEvent(DorvinoEvents.Destroyed, new EntityKilledEventArgs() { Killer = attacker, });
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.EntityKilled, new EntityKilledEventArgs() { Entity = entity, Killer = attacker, StateBeforeDeath = state });
        }
    }
}
