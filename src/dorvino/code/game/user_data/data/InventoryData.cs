/*
 * Player inventory: equipped slot ids, owned weapons, stacked items, favourites and two
 * currencies. A new inventory comes from SetDefaults with one base hammer and two ores.
 * ConvertWeaponsToLatestVersion moves entries from the older Hammers and Tools lists into Weapons
 * and rewrites the equipped ids to the new unique ids. It must run on loaded data before code
 * reads Weapons or the equipped ids.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using dorvino.code.game.utils;
using dorvino.code.game.enums;

namespace dorvino.code.game.user_data.data
{
    [Serializable]
    public class InventoryData
    {
        [Serializable]
        public class InventoryItem
        {
            public string ItemId;
            public int Count = 1;
            public InventoryItem(string id)
            {
                ItemId = id;
                Count = 1;
            }
            public InventoryItem(string id, int count)
            {
                ItemId = id;
                Count = count;
            }

            /// <summary>
            /// Formats as id, x, count, e.g. ore_ironx1.
            /// </summary>
            public override string ToString()
            {
                return ItemId + "x" + Count;
            }
        }

        /// <summary>
        /// Older weapon entry with one WeaponData and a stack count; the migration expands Count
        /// into separate Weapons entries.
        /// </summary>
        [Serializable]
        public class InventoryWeapon
        {
            public WeaponData WeaponData;
            public int Count;
            public InventoryWeapon()
            {

            }
        }
        
        [Serializable]
        public class FavouriteItem
        {
            public WeaponData WeaponData;
            public string MagicItemID;
            public int Position;
            public FavouriteItem()
            {

            }
        }
        
        //Weapons
        
        public string EquippedHammerId;
        public string EquippedToolId;
        public string EquippedMagicItemId;
        public List<string> EquipedTalismanIds;
        
        public List<InventoryWeapon> Hammers;
        public List<InventoryWeapon> Tools;

        public List<InventoryItem> Items;
        
        [CanBeNull] //after updating to the latest save version this could be null
        public List<WeaponData> Weapons;

        public List<FavouriteItem> FavouriteItems;

        public int Kopeks;
        public int BodyParts;

        public InventoryData()
        {
            SetDefaults();
        }

        /// <summary>
        /// Null lists are created first so the steps below can add to them. Each legacy hammer with
        /// WeaponData and a positive Count is cloned Count times. A clone is added only when no
        /// weapon with its UniqueId exists. Clones of ore_none weapons all share ShortGuid 000000,
        /// so a Count of 3 adds one entry.
        /// </summary>
        public void ConvertWeaponsToLatestVersion()
        {
            if (FavouriteItems == null)
            {
                FavouriteItems = new List<FavouriteItem>();
            }
            
            if (Weapons == null)
            {
                Weapons = new List<WeaponData>();
            }

            if (Hammers != null)
            {
                foreach (var hammer in Hammers)
                {
                    if (hammer.WeaponData == null)
                        continue;
                    if (hammer.Count <= 0)
                        continue;

                    for (int i = 0; i < hammer.Count; i++)
                    {
                        var newWeapon = hammer.WeaponData.Clone();
                        if (Weapons.Find(x => x.UniqueId == newWeapon.UniqueId) == null)
                            Weapons.Add(newWeapon);
                    }
                }

                // The old equipped id is replaced by the first weapon, in list order, whose
                // UniqueId starts with it; without a match it keeps its old value.
                if (!string.IsNullOrEmpty(EquippedHammerId))
                {
                    foreach (var item in Weapons)
                    {
                        if (string.IsNullOrEmpty(item.UniqueId))
                            continue;
                        
                        if (item.UniqueId.StartsWith(EquippedHammerId))
                        {
                            EquippedHammerId = item.UniqueId;
                            break;
                        }
                    }
                }

                // Nulling the list keeps later calls from migrating the same entries again.
                Hammers.Clear();
                Hammers = null;
            }

            // Tools go through the same steps as hammers and update EquippedToolId.
            if (Tools != null)
            {
                foreach (var tool in Tools)
                {
                    if (tool.WeaponData == null)
                        continue;
                    if (tool.Count <= 0)
                        continue;
                    
                    for (int i = 0; i < tool.Count; i++)
                    {
                        var newWeapon = tool.WeaponData.Clone();
                        if (Weapons.Find(x => x.UniqueId == newWeapon.UniqueId) == null)
                            Weapons.Add(newWeapon);
                    }
                }

                if (!string.IsNullOrEmpty(EquippedToolId))
                {
                    foreach (var item in Weapons)
                    {
                        if (string.IsNullOrEmpty(item.UniqueId))
                            continue;
                        
                        if (item.UniqueId.StartsWith(EquippedToolId))
                        {
                            EquippedToolId = item.UniqueId;
                            break;
                        }
                    }
                }
                Tools.Clear();
                Tools = null;
            }
        }

        /// <summary>
        /// Resets currencies, weapons, items, favourites and equipped ids; Hammers and Tools are
        /// left as they are.
        /// </summary>
        public void SetDefaults()
        {
            Kopeks = 0;
            BodyParts = 0;
            
            // The ore argument defaults to ore_none, so this hammer gets ShortGuid 000000 and
            // CanBreak reports false.
            var defaultHammer = new WeaponData("hammer");
            Weapons = new List<WeaponData>();
            Items = new List<InventoryItem>();
            FavouriteItems = new List<FavouriteItem>();
            
            Weapons.Add(defaultHammer);

            Items.Add(new InventoryItem("ore_iron", 1));
            Items.Add(new InventoryItem("ore_bronze", 1));

            // Equipping by UniqueId ties the slot to this exact hammer entry.
            EquippedHammerId = defaultHammer.UniqueId;
            EquippedToolId = null;
            EquippedMagicItemId = null;
            // Three talisman slots, each empty string standing for an empty slot.
            EquipedTalismanIds = new List<string>() { string.Empty, string.Empty, string.Empty };
        }
    }
}
