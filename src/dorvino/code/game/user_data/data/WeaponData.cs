/*
 * One weapon instance: type and ore ids, forged and buff enhancement ids, runes, durability values
 * and a short guid. The constructor builds a UniqueId string and computes durability from
 * enhancement definitions in Globals.Content. Weapons with ore_none cannot break, so fragility,
 * freshness, MakeFragile and LowerDurability all skip them. Equality and hashing use UniqueId
 * alone.
 */
using System;
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Text;
using dorvino.code.game.enums;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;

namespace dorvino.code.game.user_data.data
{
    [Serializable]
    public class WeaponData
    {
        // Constants.
        public const float DefaultDurability = 100.0f;
        public const float FragileThreshold = 10.0f;

        public string WeaponId;
        public string OreId;

        public List<string> ForgedEnhancements;

        public List<string> BuffEnhancements;

        public string ShortGuid; //For uniqueness

        public float Durability; //Based on materials and enhancements used.
        /// <summary>
        /// Set by RepairWeapon; together with StartingDurability it sets the bar that IsFreshlyMade
        /// tests against.
        /// </summary>
        public float RepairedDurability;
        /// <summary>
        /// Durability right after ComputeDurability. AddDurabilityBonus raises it, and RepairWeapon
        /// uses it as the repair base.
        /// </summary>
        public float StartingDurability;
        public List<string> ForgedRunes;

        /// <summary>
        /// Cached id; an empty value makes the next UniqueId read rebuild it.
        /// </summary>
        private string uniqueId;

        // Methods.
        public WeaponData(string weaponId,
                          string oreId = "ore_none",
                          List<string> forgedEnhancements = null,
                          List<string> buffEnhancements = null,
                          List<string> forgedRunes = null)
        {
            WeaponId = weaponId;
            OreId = oreId;

            // Null or empty ore ids are stored as ore_none.
            if (string.IsNullOrEmpty(OreId))
            {
                OreId = "ore_none";
            }

            if (forgedEnhancements == null)
            {
                ForgedEnhancements = new List<string>();
            }
            else
            {
                ForgedEnhancements = forgedEnhancements;
            }

            if (buffEnhancements == null)
            {
                BuffEnhancements = new List<string>();
            }
            else
            {
                BuffEnhancements = buffEnhancements;
            }

            // This tests the argument, not OreId. Only an ore_none argument, including the
            // default, gets the fixed ShortGuid 000000; other weapons take one from
            // DorvinoMath.GetUniqueShortGUID.
            if (oreId == "ore_none")
            {
                ShortGuid = "000000";
            }
            else
            {
                ShortGuid = DorvinoMath.GetUniqueShortGUID();
            }

            if (forgedRunes == null)
            {
                ForgedRunes = new List<string>();
            }
            else
            {
                ForgedRunes = forgedRunes;
            }

            // The id is built after ShortGuid and the lists are set, since it reads them.
            ComputeUniqueId();
            ComputeDurability();
        }

        private bool IsOreNone
        {
            get { return OreId == "ore_none"; }
        }

        public string UniqueId
        {
            get
            {
                if (string.IsNullOrEmpty(uniqueId))
                {
                    ComputeUniqueId();
                }

                return uniqueId;
            }
        }

        public string GetOreEnhancementId()
        {
            return OreId + "_" + WeaponId;
        }

        public string GetUnlockFlag()
        {
            return WeaponId + "_unlocked";
        }

        public string GetDisplayName()
        {
            // Looks up a localized key with the weapon first and the ore second, e.g.
            // hammer_ore_iron.name.
            return LocalizedStrings.GetString($"{WeaponId}_{OreId}.name");
        }

        public override string ToString()
        {
            return UniqueId;
        }

        public bool IsFragile()
        {
            return !IsOreNone && Durability <= FragileThreshold;
        }

        public bool IsFreshlyMade()
        {
            // True when durability is at least the larger of starting and repaired durability,
            // e.g. starting 100, repaired 80 and durability 100 give true.
            return !IsOreNone && Durability >= Math.Max(StartingDurability, RepairedDurability);
        }

        public bool CanBreak()
        {
            return !IsOreNone;
        }
        
        /// <summary>
        /// Sets durability to StartingDurability times the multiplier, e.g. 120 * 0.5 = 60, and
        /// records it as RepairedDurability.
        /// </summary>
        public void RepairWeapon(float durabilityMultiplier = 1.0f)
        {
            Durability = StartingDurability * durabilityMultiplier;
            RepairedDurability = Durability;
        }
        
        public void AddDurabilityBonus(float bonus)
        {
            Durability += bonus;
            StartingDurability += bonus;
        }

        /// <summary>
        /// Copies the enhancement lists into new lists and builds through the constructor. The
        /// clone therefore gets a fresh ShortGuid unless its ore is ore_none, and its durability is
        /// recomputed from the enhancements rather than copied.
        /// </summary>
        public WeaponData Clone()
        {
            var cloneForgedEnchancements = new List<string>();
            if (ForgedEnhancements != null)
            {
                cloneForgedEnchancements.AddRange(ForgedEnhancements);
            }

            var cloneBuffEnchancements = new List<string>();
            if (BuffEnhancements != null)
            {
                cloneBuffEnchancements.AddRange(BuffEnhancements);
            }

            var w = new WeaponData(WeaponId, OreId, cloneForgedEnchancements, cloneBuffEnchancements);
            w.ComputeDurability();
            return w;
        }

        /// <summary>
        /// Without Globals.Instance, durability is just the base. Otherwise each known enhancement
        /// multiplies a running multiplier and adds to a bonus, and the result is base * product +
        /// sum, e.g. base 100, multipliers 1.2 and 0.5 and bonus 10 give 100 * 0.6 + 10 = 70.
        /// Unknown ids are skipped, and the result also becomes StartingDurability.
        /// </summary>
        public void ComputeDurability(float baseDurability = DefaultDurability)
        {
            var globals = Globals.Instance;

            if (globals == null)
            {
                Durability = baseDurability;
                StartingDurability = Durability;
                return;
            }

            var newDurability = baseDurability;
            var multiplier = 1.0f;
            var bonus = 0.0f;

            // The first id is the ore-weapon pair, e.g. ore_iron_hammer, so the ore's own
            // definition counts too.
            foreach (var id in EnumAllEnhancements())
            {
                var definition = Globals.Content.Enhancements.GetById(id);

                if (definition == null)
                {
                    continue;
                }

                multiplier *= definition.DurabilityMultiplier;
                bonus += definition.DurabilityBonus;
            }

            newDurability *= multiplier;
            newDurability += bonus;
            Durability = newDurability;
            StartingDurability = Durability;
        }

        public void MakeFragile()
        {
            if (IsOreNone)
            {
                return;
            }

            Durability = FragileThreshold;
        }

        /// <summary>
        /// Subtracts from durability and returns true only when the result equals FragileThreshold
        /// exactly, e.g. 11 - 1 gives true but 10.5 - 1 gives false.
        /// </summary>
        public bool LowerDurability(float value = 1.0f)
        {
            if (IsOreNone)
            {
                return false;
            }

            Durability -= value;

            return Durability == FragileThreshold;
        }
        
        /// <summary>
        /// Builds weapon, WeaponId, OreId, each forged enhancement and ShortGuid joined by
        /// underscores, e.g. weapon_hammer_ore_none_000000. Buff enhancements and runes are left
        /// out.
        /// </summary>
        private void ComputeUniqueId()
        {
            var builder = new StringBuilder("weapon");

            builder.AppendFormat("_{0}", WeaponId);
            builder.AppendFormat("_{0}", OreId);

            if (ForgedEnhancements != null)
            {
                foreach (var enhancement in ForgedEnhancements)
                {
                    builder.AppendFormat("_{0}", enhancement);
                }
            }

            builder.AppendFormat("_{0}", ShortGuid);

            uniqueId = builder.ToString();
        }

        /// <summary>
        /// Lazily yields ids in order: the ore-weapon pair, then the non-empty forged enhancements,
        /// buff enhancements and runes.
        /// </summary>
        public IEnumerable<string> EnumAllEnhancements()
        {
            yield return string.Format("{0}_{1}", OreId, WeaponId);

            foreach (var fe in ForgedEnhancements)
            {
                if (string.IsNullOrEmpty(fe))
                {
                    continue;
                }

                yield return fe;
            }

            foreach (var be in BuffEnhancements)
            {
                if (string.IsNullOrEmpty(be))
                {
                    continue;
                }

                yield return be;
            }
            
            foreach (var re in ForgedRunes)
            {
                if (string.IsNullOrEmpty(re))
                {
                    continue;
                }

                yield return re;
            }
        }

        /// <summary>
        /// Two weapons are equal when their UniqueId strings match, whatever their durability.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var other = obj as WeaponData;
            if (other == null)
            {
                return false;
            }

            return UniqueId.Equals(other.UniqueId);
        }

        public override int GetHashCode()
        {
            return UniqueId.GetHashCode();
        }
    }
}
