/*
 * Turns stats, damager mods and weapon enhancements into an AttackValues bundle, then resolves one
 * hit of that bundle against a defender. ComputeAttackValues folds the damager's mods and each
 * resolved weapon enhancement's mods into one AttackValuesMod and combines it with the attacker's
 * CharacterStats. ResolveAttackDamage then rolls dodge and critical, applies the defender's
 * multipliers and armor, hands the result to CharacterStats.DealDamage, and posts hit, pushback
 * and kill events. DealPureDamage wraps a bare damage number in a fresh AttackValues and sends it
 * down the same path, filling in a contact point when none is given. ComputeDamageValues builds a
 * bundle from a flat damage and an effect list with no stat lookup.
 */
using System.Collections.Generic;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.user_data;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.combat {
    public class CombatRules {
        /// <summary>
        /// Copies the given effects into the new bundle's own DamagerEffects list; only
        /// ComputedDamage is set, so every other field keeps its AttackValues default.
        /// </summary>
        public static AttackValues ComputeDamageValues(float damage, List<DamagerEffect> damagerEffects) {
            
            var damageValues = new AttackValues();
            damageValues.ComputedDamage = damage;
            damageValues.DamagerEffects.AddRange(damagerEffects);
            
            return damageValues;
        }
        
        /// <summary>
        /// entity, damager and weapon may each be null; a missing entity or missing CharacterStats
        /// falls back to the literal bases below.
        /// </summary>
        public static AttackValues ComputeAttackValues(Entity entity, Damager damager, Weapon weapon = null)
        {
            var attackValues = new AttackValues{LethalHit = true};

            // A hit is lethal unless a weapon is given and that weapon is flagged non-lethal.
            attackValues.LethalHit = weapon == null || weapon.IsLethal;
            attackValues.SourceWeapon = weapon == null ? null : weapon.Data;
            
            var entityStats = entity == null ? null : entity.GetComponent<CharacterStats>();
            
            var damageBase = !entityStats ? 0f : entityStats[Stat.Damage];
            // Without stats the critical chance and attack speed bases are 1, while damage, weight
            // and both on-hit bonus counts start at 0.
            var criticalChanceBase = !entityStats ? 1f : entityStats[Stat.CriticalChance];
            // The critical damage base is fixed at 2 whatever the stats; mods can only scale it.
            var criticalDamageMultiplierBase = 2f;
            var weightBase = !entityStats ? 0f : entityStats[Stat.Weight];
            var attackSpeedBase = !entityStats ? 1f : entityStats[Stat.AttackSpeed];
            var damagersOnHitBase = !entityStats ? 0f : entityStats[Stat.DamagersOnHitBonus];
            var projectilesOnHitBase = !entityStats ? 0f : entityStats[Stat.ProjectilesBonus];
            
            // Multipliers in the total scale the stat bases and bonuses are added after, e.g. a
            // Damage stat of 10 with DamageMultiplier 1.5 and DamageBonus 2 gives ComputedDamage
            // 17.
            var totalMod = new AttackValuesMod();

            if (damager != null)
            {
                totalMod.Compose(damager.DamageMods);
            }

            if (weapon != null)
            {
                // Enhancement ids that do not resolve in Globals.Content.Enhancements are skipped;
                // each resolved one adds its mods to the total and its effects and hammer
                // extensions to the bundle, in enumeration order.
                var weaponEnhancements = weapon.Data.EnumAllEnhancements();
                foreach (var enhancementId in weaponEnhancements)
                {
                    var enhancement = Globals.Content.Enhancements.GetById(enhancementId);
                    if (enhancement != null)
                    {
                        totalMod.Compose(enhancement.DamageMods);
                        attackValues.DamagerEffects.AddRange(enhancement.DamagerEffects);
                        // OnHitEffects receives the enhancement's whole OnHitEffects value as a
                        // single entry, unlike the AddRange calls around it.
                        attackValues.OnHitEffects.Add(enhancement.OnHitEffects);
                        attackValues.HammerExtensions.AddRange(enhancement.HammerExtensions);
                    }
                }
            }
            
            //Compose damage mods
            attackValues.ComputedDamage = damageBase * totalMod.DamageMultiplier + totalMod.DamageBonus;
            // Critical chance adds the bonus to the base, e.g. base 5 and bonus 10 give 15, which
            // ResolveAttackDamage later rolls through Chance100.
            attackValues.CriticalChance = criticalChanceBase + totalMod.CriticalChanceBonus;
            attackValues.CriticalDamageMultiplier = criticalDamageMultiplierBase * totalMod.CriticalDamageMultiplier;
            // Armor piercing, pushback, stun, range, speed, stamina and luck cost values come from
            // the mods alone, with no stat term.
            attackValues.ArmorPiercing = totalMod.ArmorPiercingBonus;
            attackValues.PushbackDistance = totalMod.PushbackDistanceBonus;
            attackValues.StunDuration = totalMod.StunTimeBonus;
            attackValues.AttackWeight = weightBase + totalMod.WeightBonus;
            attackValues.AttackSpeed = attackSpeedBase * totalMod.AttackSpeedMultiplier;
            attackValues.RangeMultiplier = totalMod.RangeMultiplier;
            attackValues.SpeedMultiplier = totalMod.SpeedMultiplier;
            // The damager and projectile on-hit bonus counts come from stats alone; the mods never
            // change them.
            attackValues.DamagerHitsBonusCount = damagersOnHitBase;
            attackValues.ProjectilesBonusCount = projectilesOnHitBase;
            attackValues.StaminaCostMultiplier = totalMod.StaminaCostMultiplier;
            attackValues.LuckCostMultiplier = totalMod.LuckCostMultiplier;
            
            return attackValues;
        }

        /// <summary>
        /// Forwards with a null attacker and no weapon, so no hit-other or kill events reach anyone
        /// and the hit event carries no source weapon.
        /// </summary>
        public static void DealPureDamage(Entity defender, float damage,
            Vector2 directionOfAttack = default, Vector2 pointOfContact = default,
            bool powershot = false, bool forceDamage = false, bool meleeDamage = false,
            string debugInfo = null)
        {
            DealPureDamage(null, defender, damage, directionOfAttack, pointOfContact, 
                false, null, forceDamage, meleeDamage, debugInfo);
        }

        /// <summary>
        /// Apart from ComputedDamage, the bundle keeps the AttackValues defaults, so critical
        /// chance, piercing and pushback are whatever those defaults are.
        /// </summary>
        public static void DealPureDamage(Entity attacker, Entity defender, float damage,
            Vector2 directionOfAttack = default, Vector2 pointOfContact = default, 
            bool powershot = false, Weapon weapon = null, bool forceDamage = false, bool meleeDamage = false, string debugInfo = null)
        {
            // A zero vector counts as no contact point, so a real contact at exactly (0,0) is
            // replaced as well.
            if (pointOfContact == default)
            {
                GetDirectionAndPointOfConcat(defender, out pointOfContact);
            }

            var attackValues = new AttackValues
            {
                ComputedDamage = damage
            };
            // forceDamage is passed as ignoreInvulnerable; weaponType stays Undefined, so the hit
            // event reports no source weapon.
            ResolveAttackDamage(attacker, defender, attackValues, directionOfAttack,
                pointOfContact, powershot, meleeDamage, forceDamage, debugInfo: debugInfo);
        }

        /// <summary>
        /// Non-positive damage, a dead defender and a defender without CharacterStats all exit
        /// before any roll, so none of these cases posts any event.
        /// </summary>
        public static void ResolveAttackDamage(Entity attacker, Entity defender,
            AttackValues damageValues, Vector2 directionOfAttack, Vector2 pointOfContact, bool powerShot, bool meleeAttack,
            bool ignoreInvulnerable = false, WeaponType weaponType = WeaponType.Undefined, WeaponUsed weaponUsed = WeaponUsed.WeaponUsedUndefined, string debugInfo = null,
            DamagerAttackScript damager = null)
        {
            if (damageValues.ComputedDamage <= 0f)
            {
                return;
            }

            if (defender.IsDead)
            {
                return;
            }
            
            var damage = damageValues.ComputedDamage;
            var defenderStats = defender.GetComponent<CharacterStats>();
            
            if (!defenderStats)
            {
                return;
            }

            //Allow mechanisms to dodge the hit
            var didDodge = MathHelpers.Chance100(defenderStats[Stat.DodgeHitChance]);
            
            // A successful dodge returns before any event, including the global EntityDamaged one.
            if (didDodge)
            {
                return;
            }
            
            // Critical chance starts from the bundle and gains the backstab bonus and the
            // defender's incoming bonus before a single roll.
            var criticalChance = damageValues.CriticalChance;
            
            if (attacker != null)
            {
                //Back attack critical chance
                var attackerStats = attacker.GetComponent<CharacterStats>();
                // The backstab bonus needs an attacker with a non-zero BackstabCriticalChance,
                // flagged as a human player and behind the defender according to IsBehind.
                if (attackerStats != null && attackerStats[Stat.BackstabCriticalChance] != 0 && attackerStats.isHumanPlayer)
                {
                    if (attacker.IsBehind(defender))
                    {
                        criticalChance += attackerStats[Stat.BackstabCriticalChance];
                    }
                }
            }

            //Defense critical chance
            criticalChance += defenderStats[Stat.IncomingDamageCriticalChanceBonus];
            
            var isCritical = MathHelpers.Chance100(criticalChance);
            if (isCritical)
            {
                // For example, 10 damage with multiplier 2 becomes 20 before the defender's
                // reductions.
                damage *= damageValues.CriticalDamageMultiplier;
            }

            float damageTaken = 0f;
            
            float defenderHealthAfterDamage = 0f;

            if (defenderStats)
            {
                // Defender multipliers apply after the critical, then flat armor, e.g. 20 damage,
                // multiplier 1, Resistance 5 and ArmorPiercing 2 give armor 3 and 17 damage.
                damage *= defenderStats[Stat.IncomingDamageMultiplier];

                if (meleeAttack)
                {
                    damage *= defenderStats[Stat.IncomingMeleeDamageMultiplier];
                }
                
                // Piercing beyond the resistance is floored at 0, so armor never adds damage.
                var armor = defenderStats[Stat.Resistance] - damageValues.ArmorPiercing;
                if (armor < 0f)
                {
                    armor = 0f;
                }
                damage -= armor;

                // Any hit that gets past the early exits deals at least 1, e.g. Resistance 30
                // against 20 damage would give -10 and becomes 1.
                if (damage <= 0f)
                {
                    damage = 1f;
                }

                // DealDamage's return value, not the computed damage, is reported as DamageTaken;
                // LethalHit and ignoreInvulnerable are passed through to it.
                damageTaken = defenderStats.DealDamage(damage, damageValues.LethalHit, attacker,
                    ignoreInvulnerable);

                // Health is read after DealDamage so the kill check below sees the post-hit value.
                defenderHealthAfterDamage = defenderStats.CurrentWillpower;
            }

            //Prepare data
            var hitEvent = new HitResultsEventArgs
            {
                DamageGiven = damage,
                DamageTaken = damageTaken,
                DefenderHealth = defenderHealthAfterDamage,
                Attacker = attacker,
                Defender = defender,
                DirectionOfAttack = directionOfAttack,
                PointOfContact = pointOfContact,
                BloodSpillIntensity = 1,
                Powershot = powerShot,
                IsCritical = isCritical,
                PushbackDistance = damageValues.PushbackDistance,
                IsMelee = meleeAttack,
                SourceWeapon = weaponType == WeaponType.Undefined ? null : damageValues.SourceWeapon,
                WeaponType = weaponType,
                WeaponUsed = weaponUsed,
                DebugInfo = debugInfo,
                Damager = damager
            };

            // The defender's Hit event fires first, then the attacker's events, and the global
            // EntityDamaged event last.
            defender.PostSelfEvent(DorvinoEvents.Hit, hitEvent);

            // Unity's bool conversion here also skips an attacker object that has been destroyed.
            if (attacker)
            {
                attacker.PostSelfEvent(DorvinoEvents.HasHitOther, hitEvent);

                // Pushback is posted to the attacker with the defender's position as the pusher
                // position and the defender's Weight stat as the pusher weight.
                if (defenderStats && defenderStats.PushbackOnAttacked != 0f)
                {
                    attacker.PostSelfEvent(DorvinoEvents.PushbackEvent, new PushbackEventArgs
                    {
                        Distance = defenderStats.PushbackOnAttacked,
                        PusherPosition = defender.transform.position,
                        PushbackCurve = Globals.Instance.GameFeelTweakables.PushbackOnAttackedCurve,
                        PusherWeight = defenderStats[Stat.Weight]
                    });
                }
            }

            // Kill events need an attacker; a defender at or below 0 health after the hit counts
            // as killed, and HasKilledEnemy follows only for defenders tagged enemy.
            if (defenderHealthAfterDamage <= 0 && attacker != null)
            {
                attacker.PostSelfEvent(DorvinoEvents.HasKilledOther, hitEvent);

                if (defender.HasTag("enemy"))
                {
                    attacker.PostSelfEvent(DorvinoEvents.HasKilledEnemy, hitEvent);
                }
            }
            
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.EntityDamaged, hitEvent);
        }

        #region Helpers

        /// <summary>
        /// Places the contact point above the defender by OffsetFromOrigin and to the right by a
        /// tenth of it, e.g. position (2,3) and offset 1 give (2.1,4).
        /// </summary>
        static void GetDirectionAndPointOfConcat(Entity defender, out Vector2 pointOfContact)
        {
            pointOfContact = defender.transform.position;
            Entity.EntitySizeData size = defender.EntitySize;
            pointOfContact += (Vector2.right * size.OffsetFromOrigin * 0.1f);
            pointOfContact.y += size.OffsetFromOrigin;
        }

        #endregion
    } // class CombatRules
} // namespace dorvino.code.game.combat
