/*
 * Tracks a character's saved inventory (item stacks, weapons, the equipped hammer, tool and magic
 * item, talismans and favourites) and keeps runtime Weapon objects and buffs in step with it. The
 * constructor takes the InventoryData from CharacterData, sums Worth from item values and empties
 * the runtime weapon lists. RestoreWeaponsAndItems must then be called with an entity to rebuild
 * hammers and tools from the saved WeaponData and to re-equip talismans, objective items, weapons
 * and the magic item. Equipping a weapon removes the buffs of the one it replaces, adds buffs from
 * its forged enhancements and ore, writes its unique id into the saved data and posts change
 * events on the entity and as persistent global events. Item changes adjust Worth and post
 * inventory events, and removing the last of an item also unequips it as magic item or talisman.
 */
using System.Collections.ObjectModel;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.items;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;
using System.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace dorvino.code.game.user_data
{
    /// <summary>
    /// Holds inventory information about player's weapons and objects.
    /// </summary>
    [Serializable]
    public class Inventory
    {
        /// <summary>
        /// Runtime wrappers for saved weapons of Primary type. They are rebuilt from
        /// inventoryData.Weapons by RestoreIvansWeapons and kept alongside the saved list by
        /// AddWeapon and RemoveHammer. The field is null until ClearWeapons first runs.
        /// </summary>
        private List<Weapon> hammers;
        /// <summary>
        /// Runtime wrappers for every saved weapon that is not Primary, kept in step with the saved
        /// list by AddWeapon, RestoreIvansWeapons and RemoveTool.
        /// </summary>
        private List<Weapon> tools;
        /// <summary>
        /// Null when no hammer is equipped. Equipping writes its unique id to
        /// inventoryData.EquippedHammerId, and unequipping nulls that id.
        /// </summary>
        private Weapon equippedHammer;
        /// <summary>
        /// Set true by EquipWeapon and HammerReturnToHand, and false by HammerRemoveFromHand,
        /// UnequipHammer and ClearWeapons.
        /// </summary>
        private bool isHammerInHand;
        private Weapon equippedTool;
        /// <summary>
        /// The persisted state taken from CharacterData. Most methods write straight into it, so
        /// saved ids, stacks and favourites change as soon as a method runs.
        /// </summary>
        private InventoryData inventoryData;

        /// <summary>
        /// Contains information about hammer position (in hand or in inventory)
        /// </summary>
        public bool IsHammerInHand => isHammerInHand;

        /// <summary>
        /// Equipped hammer weapon
        /// </summary>
        public Weapon EquippedHammer => equippedHammer;
        public Weapon EquippedTool => equippedTool;

        /// <summary>
        /// The saved magic item id, or null after UnequipMagicItem.
        /// </summary>
        public string EquippedMagicItem => inventoryData.EquippedMagicItemId;
        /// <summary>
        /// Sum of MonetaryValue times count over all item stacks. It is computed in full by
        /// ComputeWorth in the constructor, then adjusted step by step in AddItem and RemoveItem.
        /// </summary>
        public int Worth { get; private set; }

        /// <summary>
        /// ComputeWorth reads Globals.Content, so content must be loaded before an Inventory is
        /// built. The hammer and tool lists stay empty until RestoreWeaponsAndItems runs.
        /// </summary>
        public Inventory(CharacterData characterData)
        {
            this.inventoryData = characterData.Inventory;
            ComputeWorth();
            ClearWeapons();
        }

        /// <summary>
        /// Pairs a saved stack with its Item definition for callers of GetInventoryItems. ToString
        /// gives, for ItemId "gem" and Count 3, the text "gemx3".
        /// </summary>
        public class InventoryItemInfo
        {
            public string ItemId;
            public Item ItemData;
            public int Count;

            public override string ToString()
            {
                return $"{this.ItemId}x{this.Count}";
            }
        }

        /// <summary>
        /// Walks the saved stacks in order and keeps those whose definition is found in the given
        /// content library and has the requested type. Stacks with unknown ids are dropped. Each
        /// call builds a new list.
        /// </summary>
        public ReadOnlyCollection<InventoryItemInfo> GetInventoryItems(ContentLibrary content, Item.ItemType type)
        {
            var itemDatas = new List<InventoryItemInfo>();
            foreach (var item in this.inventoryData.Items)
            {
                var itemData = content.Items.GetById(item.ItemId);
                if (itemData != null && itemData.Type == type)
                {
                    var inventoryItemInfo = new InventoryItemInfo
                    {
                        ItemId = item.ItemId,
                        Count = item.Count,
                        ItemData = itemData
                    };

                    itemDatas.Add(inventoryItemInfo);
                }
            }

            return itemDatas.AsReadOnly();
        }

        /// <summary>
        /// Read-only wrappers over the live lists, so later adds and removes show through, but
        /// callers cannot change the lists.
        /// </summary>
        public ReadOnlyCollection<Weapon> Hammers => hammers.AsReadOnly();
        public ReadOnlyCollection<Weapon> Tools => tools.AsReadOnly();
        /// <summary>
        /// The talisman slot list, which UnequipTalisman and EquipTalisman treat as three slots. A
        /// free slot holds an empty string or null.
        /// </summary>
        public ReadOnlyCollection<string> EquippedTalismans => inventoryData.EquipedTalismanIds.AsReadOnly();

        public ReadOnlyCollection<InventoryData.FavouriteItem> FavouriteItems =>
            inventoryData.FavouriteItems.AsReadOnly();

        /// <summary>
        /// Clearing first means a repeated call rebuilds the runtime weapon lists instead of adding
        /// duplicates to them. Talismans and objective items are equipped on the entity before the
        /// weapons are wrapped and equipped.
        /// </summary>
        public void RestoreWeaponsAndItems(Entity zaldezoEntity)
        {
            ClearWeapons();
            RestoreIvansTalismansAndObjectives(zaldezoEntity);
            RestoreIvansWeapons(zaldezoEntity);
        }

        /// <summary>
        /// Stacks whose id has no definition add nothing. For example, stacks of value 10 times 3
        /// and 5 times 2 give a Worth of 40.
        /// </summary>
        void ComputeWorth()
        {
            Worth = 0;

            foreach (var item in inventoryData.Items)
            {
                var itemDefinition = Globals.Content.Items.GetById(item.ItemId);
                if (itemDefinition != null)
                {
                    Worth += itemDefinition.MonetaryValue * item.Count;
                }
            }
        }

        /// <summary>
        /// Remove equipped hammer from hand
        /// </summary>
        public void HammerRemoveFromHand()
        {
            isHammerInHand = false;
        }

        /// <summary>
        /// Return hammer to hand, only if equipped hammer exists
        /// </summary>
        public void HammerReturnToHand()
        {
            // The in-hand flag stays false when no hammer is equipped.
            if (equippedHammer == null)
            {
                return;
            }

            isHammerInHand = true;
        }

        /// <summary>
        /// Remove equipped hammer from the inventory
        /// </summary>
        public void UnequipHammer(Entity entity)
        {
            // Returns without posting events when no hammer is equipped.
            if (equippedHammer == null)
            {
                return;
            }

            // Buffs are removed while equippedHammer still points at the weapon, because removal
            // needs its Id and saved enhancements.
            RemoveOnEquipEnhacementsBuffs(entity, equippedHammer);

            equippedHammer = null;
            isHammerInHand = false;
            inventoryData.EquippedHammerId = null;

            // The same event goes to listeners on the entity and, as a persistent event, to global
            // listeners.
            entity.PostSelfEvent(DorvinoEvents.HammerChanged, new WeaponChangedEventArgs { NewWeapon = null });
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.HammerChanged,
                new WeaponChangedEventArgs { NewWeapon = null });
        }

        /// <summary>
        /// Mirrors UnequipHammer for the secondary slot, without an in-hand flag.
        /// </summary>
        public void UnequipTool(Entity entity)
        {
            if (equippedTool == null)
            {
                return;
            }

            RemoveOnEquipEnhacementsBuffs(entity, equippedTool);

            equippedTool = null;
            inventoryData.EquippedToolId = null;

            entity.PostSelfEvent(DorvinoEvents.SecondaryWeaponChanged, new WeaponChangedEventArgs { NewWeapon = null });
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.SecondaryWeaponChanged,
                new WeaponChangedEventArgs { NewWeapon = null });
        }

        /// <summary>
        /// Equip a weapon (hammer or a tool
        /// </summary>
        /// <param name="entity">Entity that is gonna have the buffs applied</param>
        /// <param name="weapon">Hammer or tool to be equipped</param>
        public void EquipWeapon(Entity entity, Weapon weapon)
        {
            // A null weapon or entity leaves everything unchanged. RestoreIvansWeapons relies on
            // this when it finds no weapon to equip.
            if (weapon == null)
            {
                return;
            }

            if (entity == null)
            {
                return;
            }

            // Stays 0 if the weapon type is neither Primary nor Secondary. In that case the slots
            // stay as they were, but buffs are still added and events are posted with id 0.
            uint eventId = 0;
            switch (weapon.Definition.WeaponType)
            {
                case WeaponType.Primary:
                {
                    // Old buffs are removed before AddOnEquipEnhacementsBuffs runs.
                    // RemoveBuffsFromSource matches on weapon.Id, so doing it afterwards could
                    // also strip the new weapon's buffs when both share an Id.
                    if (equippedHammer != null)
                    {
                        RemoveOnEquipEnhacementsBuffs(entity, equippedHammer);
                    }

                    equippedHammer = weapon;
                    // Equipping a hammer always puts it in hand.
                    isHammerInHand = true;

                    inventoryData.EquippedHammerId = weapon.Data.UniqueId;
                    eventId = DorvinoEvents.HammerChanged;
                    break;
                }
                case WeaponType.Secondary:
                {
                    if (equippedTool != null)
                    {
                        RemoveOnEquipEnhacementsBuffs(entity, equippedTool);
                    }

                    equippedTool = weapon;

                    inventoryData.EquippedToolId = weapon.Data.UniqueId;
                    eventId = DorvinoEvents.SecondaryWeaponChanged;
                    break;
                }
            }

            // Adds buffs from each forged enhancement and from the ore enhancement, each tagged
            // with weapon.Id as its source.
            AddOnEquipEnhacementsBuffs(entity, weapon);

            entity.PostSelfEvent(eventId, new WeaponChangedEventArgs { NewWeapon = weapon });
            Globals.Instance.Events.PostPersistentEvent(eventId, new WeaponChangedEventArgs { NewWeapon = weapon });
        }

        /// <summary>
        /// addd a weapon to the player's inventory
        /// </summary>
        public void AddWeapon(Entity entity, WeaponData weaponData, bool equip = false)
        {
            // The Weapon is built from the definition in Globals.Content.Weapons. The WeaponData
            // is then stored both in the saved list and in the runtime list.
            var weapon = CreateWeapon(weaponData);
            // Primary weapons go to hammers and every other type to tools, the same split
            // RestoreIvansWeapons uses.
            var weapons = weapon.Definition.WeaponType == WeaponType.Primary ? hammers : tools;

            inventoryData.Weapons.Add(weaponData);
            weapons.Add(weapon);

            // When equip is set and entity is null, EquipWeapon returns and the weapon is stored
            // but not equipped.
            if (equip)
            {
                EquipWeapon(entity, weapon);
            }
        }

        /// <summary>
        /// Appends a new entry without checking for an existing entry at the same position.
        /// RemoveFavouriteItemAtIndex removes only the last such entry.
        /// </summary>
        public void AddToFavouriteItems(WeaponData weapon,  string magicItemId, int positionInList)
        {
            InventoryData.FavouriteItem fItem = new InventoryData.FavouriteItem();
            fItem.WeaponData = weapon;
            fItem.MagicItemID = magicItemId;
            fItem.Position = positionInList;

            inventoryData.FavouriteItems.Add(fItem);
        }

        /// <summary>
        /// Matches on Data.UniqueId, searching hammers before tools, and returns null if neither
        /// list has the id.
        /// </summary>
        public Weapon GetWeapon(string weaponUniqueId)
        {
            var result = hammers.Find(x => x.Data.UniqueId == weaponUniqueId);
            if (result == null)
            {
                result = tools.Find(x => x.Data.UniqueId == weaponUniqueId);
            }

            return result;
        }

        public void AddRandomRunes(WeaponData data)
        {
        }


        /// <summary>
        /// Enhancements whose name contains "rune_" go to the rune pool and all others to the
        /// enhancement pool. Three distinct entries are drawn from each pool, fewer if fewer entries
        /// not already on the weapon remain.
        /// </summary>
        public void AddRandomHammerEnhancements(WeaponData data)
        {
            var runes = new List<string>();
            var enhancements = new List<string>();
            foreach (var enha in Globals.Content.Enhancements.Items)
            {
                // Matches the text anywhere in the name, so a name such as "gold_rune_fire" lands
                // in the rune pool.
                if (enha.name.Contains("rune_"))
                {
                    runes.Add(enha.name);
                }
                else
                {
                    enhancements.Add(enha.name);
                }
            }

            // Ids the weapon already has are left out of the draw, so ForgedEnhancements gains up
            // to three new, distinct entries.
            for (int i = 0; i < 3; i++)
            {
                // A null draw is treated as an exhausted pool and stops the loop early.
                var randomEnhancement = enhancements.Except(data.ForgedEnhancements).RandomElement();
                if (randomEnhancement == null)
                {
                    break;
                }

                data.ForgedEnhancements.Add(randomEnhancement);
            }

            for (int i = 0; i < 3; i++)
            {
                // Runes are checked against ForgedRunes, not ForgedEnhancements, so the two pools
                // fill separate lists.
                var randomRune = runes.Except(data.ForgedRunes).RandomElement();
                if (randomRune == null)
                {
                    break;
                }

                data.ForgedRunes.Add(randomRune);
            }
        }

        /// <summary>
        /// Get updated random hammer with random enhancements
        /// </summary>
        public Weapon GetRandomWeapon()
        {
            // Needs at least one hammer. UnityEngine.Random.Range with int arguments excludes the
            // upper bound, so with three hammers rand is 0, 1 or 2.
            var rand = UnityEngine.Random.Range(0, hammers.Count);
            var weapon = hammers[rand];
            // This draws from all enhancements, runes included, and changes the chosen hammer's
            // saved data in place. It adds fewer than three if fewer unused enhancements remain.
            for (int i = 0; i < 3; i++)
            {
                // The available list is recomputed on every pass so that the entry just added is
                // excluded. With five enhancements of which four are forged, one is added and the
                // next pass breaks.
                var available = Globals.Content.Enhancements.Items
                    .Where(x => !weapon.Data.ForgedEnhancements.Contains(x.name)).ToList();
                if (available.Count == 0)
                {
                    break;
                }

                var randomEnhancement = available[UnityEngine.Random.Range(0, available.Count)].name;

                weapon.Data.ForgedEnhancements.Add(randomEnhancement);
            }

            return weapon;
        }

        /// <summary>
        /// Get random Tool
        /// </summary>
        public Weapon GetRandomTool()
        {
            // Needs at least one tool, for the same upper-bound reason as GetRandomWeapon.
            var rand = UnityEngine.Random.Range(0, tools.Count);
            var tool = tools[rand];
            return tool;
        }

        /// <summary>
        /// Matches on Weapon.Id, not on the Data.UniqueId that GetWeapon uses, and returns the
        /// first match.
        /// </summary>
        public Weapon GetHammer(string weaponId)
        {
            return hammers.Find(x => x.Id == weaponId);
        }

        public Weapon GetTool(string weaponId)
        {
            return tools.Find(x => x.Id == weaponId);
        }

        /// <summary>
        /// Returns null when the saved WeaponId has no definition in Globals.Content.Weapons.
        /// </summary>
        Weapon CreateWeapon(WeaponData weaponData)
        {
            var definition = Globals.Content.Weapons.GetById(weaponData.WeaponId);
            if (definition == null)
            {
                return null;
            }

            return new Weapon(weaponData, definition);
        }

        void RestoreIvansWeapons(Entity zaldezoEntity)
        {
            // Runs on the saved weapon list before any entry is wrapped.
            inventoryData.ConvertWeaponsToLatestVersion();

            foreach (var weaponData in inventoryData.Weapons)
            {
                var weapon = CreateWeapon(weaponData);
                // A saved weapon without a definition stays in inventoryData.Weapons but gets no
                // runtime Weapon.
                if (weapon == null)
                {
                    continue;
                }

                if (weapon.Definition.WeaponType == WeaponType.Primary)
                {
                    hammers.Add(weapon);
                }
                else
                {
                    tools.Add(weapon);
                }
            }

            // If the saved id matches no hammer, the first hammer is used instead. If there are no
            // hammers, EquipWeapon gets null and the saved id is left as it was.
            if (inventoryData.EquippedHammerId != null)
            {
                Weapon hammer = hammers.Find(x => x.Data.UniqueId == inventoryData.EquippedHammerId);
                if (hammer == null && hammers.Count > 0)
                {
                    hammer = hammers[0];
                }

                EquipWeapon(zaldezoEntity, hammer);
            }

            if (inventoryData.EquippedToolId != null)
            {
                // equippedTool is assigned before EquipWeapon is called. EquipWeapon therefore
                // sees this tool as the previous one and removes buffs for its Id before adding
                // them again.
                equippedTool = tools.Find(x => x.Data.UniqueId == inventoryData.EquippedToolId);
                if (equippedTool == null && tools.Count > 0)
                {
                    equippedTool = tools[0];
                }

                EquipWeapon(zaldezoEntity, equippedTool);
            }

            // The magic item is re-equipped only while the inventory still holds at least one of
            // it. Otherwise the saved id stays but no event is posted.
            if (inventoryData.EquippedMagicItemId != null && HasItem(inventoryData.EquippedMagicItemId) &&
                GetItemCount(inventoryData.EquippedMagicItemId) > 0)
            {
                EquipMagicItem(zaldezoEntity, inventoryData.EquippedMagicItemId);
            }
        }

        /// <summary>
        /// Returns false with an empty ore_id when no hammer is equipped. For a hammer whose OreId
        /// is "ore_none" it returns false, but ore_id is still set. Otherwise it may return
        /// enhancements as items, removes the hammer and returns true.
        /// </summary>
        public bool DestroyEquipedHammer(Entity owner, out string ore_id)
        {
            if (equippedHammer == null)
            {
                ore_id = string.Empty;
                return false;
            }

            ore_id = equippedHammer.Data.OreId;
            if (ore_id == "ore_none")
            {
                return false;
            }

            if (equippedHammer != null && equippedHammer.Data.ForgedEnhancements != null)
            {
                foreach (var enhancement in equippedHammer.Data.ForgedEnhancements)
                {
                    // Each forged enhancement gets its own Chance100(15f) roll. It becomes an item
                    // only if an item with the same id exists, so three enhancements can yield
                    // anywhere from none to three items.
                    if (MathHelpers.Chance100(15f))
                    {
                        var enhancementItem = Globals.Content.Items.GetById(enhancement);
                        if (enhancementItem != null)
                        {
                            AddItem(enhancementItem.Id);
                        }
                    }
                }
            }

            // RemoveHammer unequips the hammer first, which strips its buffs and posts
            // HammerChanged, and then deletes it from both lists.
            RemoveHammer(equippedHammer.Data.UniqueId, owner);
            return true;
        }

        /// <summary>
        /// Same flow as DestroyEquipedHammer for the equipped tool, without the chance of returning
        /// enhancements.
        /// </summary>
        public bool DestroyEquipedTool(Entity owner, out string ore_id)
        {
            if (equippedTool == null)
            {
                ore_id = string.Empty;
                return false;
            }

            ore_id = equippedTool.Data.OreId;
            if (ore_id == "ore_none")
            {
                return false;
            }

            RemoveTool(equippedTool.Data.UniqueId, owner);
            return true;
        }

        /// <summary>
        /// Resets only runtime state: the lists are created on first use and emptied afterwards.
        /// The saved ids, the saved weapons and any buffs on an entity are not touched.
        /// </summary>
        void ClearWeapons()
        {
            if (tools == null)
            {
                tools = new List<Weapon>();
            }
            else
            {
                tools.Clear();
            }

            if (hammers == null)
            {
                hammers = new List<Weapon>();
            }
            else
            {
                hammers.Clear();
            }

            equippedHammer = null;
            isHammerInHand = false;
            equippedTool = null;
        }

        /// <summary>
        /// Matches on Weapon.Id, so every hammer and tool with that Id loses the entry. List.Remove
        /// drops only the first occurrence in each weapon's BuffEnhancements.
        /// </summary>
        public void RemoveBuffEnhacement(string weaponType, string enhancementId)
        {
            foreach (var hammer in hammers)
            {
                if (hammer.Id == weaponType)
                {
                    hammer.Data.BuffEnhancements.Remove(enhancementId);
                }
            }

            foreach (var tool in tools)
            {
                if (tool.Id == weaponType)
                {
                    tool.Data.BuffEnhancements.Remove(enhancementId);
                }
            }
        }

        /// <summary>
        /// Every buff is added with weapon.Id as its source, so RemoveOnEquipEnhacementsBuffs can
        /// strip them all with one source match.
        /// </summary>
        void AddOnEquipEnhacementsBuffs(Entity entity, Weapon weapon)
        {
            var buffHolder = entity.GetComponent<BuffHolder>();

            foreach (var enhanID in weapon.Data.ForgedEnhancements)
            {
                var enhacement = Globals.Content.Enhancements.GetById(enhanID);
                // Unity's object test is false for null and destroyed objects, so unknown
                // enhancement ids are skipped.
                if (enhacement)
                {
                    foreach (var buff in enhacement.OnEquipBuffs)
                    {
                        if (buff == null)
                        {
                            continue;
                        }

                        var weaponEffect = buff.GetComponent<WeaponBuffEffect>();
                        // The buff's WeaponBuffEffect, when present, is given this weapon's type
                        // before BuffHolder.AddBuff is called.
                        if (weaponEffect)
                        {
                            weaponEffect.WeaponType = weapon.Definition.WeaponType;
                        }

                        buffHolder.AddBuff(buff, weapon.Id);
                    }
                }
            }

            //Ore Enhancement
            var oreEnhacement = Globals.Content.Enhancements.GetById(weapon.Data.GetOreEnhancementId());
            // The ore enhancement id comes from the weapon's saved data and is looked up in the
            // same enhancement table.
            if (oreEnhacement)
            {
                foreach (var buff in oreEnhacement.OnEquipBuffs)
                {
                    var weaponEffect = buff.GetComponent<WeaponBuffEffect>();
                    if (weaponEffect)
                    {
                        weaponEffect.WeaponType = weapon.Definition.WeaponType;
                    }

                    buffHolder.AddBuff(buff, weapon.Id);
                }
            }
        }

        /// <summary>
        /// Each RemoveBuffsFromSource call strips every buff whose source is weapon.Id. The loops
        /// only decide whether it is called: at least once when any resolved enhancement, forged or
        /// ore, has buffs.
        /// </summary>
        void RemoveOnEquipEnhacementsBuffs(Entity entity, Weapon weapon)
        {
            var buffHolder = entity.GetComponent<BuffHolder>();

            foreach (var enhanID in weapon.Data.ForgedEnhancements)
            {
                var enhacement = Globals.Content.Enhancements.GetById(enhanID);
                if (enhacement)
                {
                    foreach (var buff in enhacement.OnEquipBuffs)
                    {
                        buffHolder.RemoveBuffsFromSource(weapon.Id);
                    }
                }
            }

            //Ore Enhancement
            var oreEnhacement = Globals.Content.Enhancements.GetById(weapon.Data.GetOreEnhancementId());
            if (oreEnhacement)
            {
                foreach (var buff in oreEnhacement.OnEquipBuffs)
                {
                    buffHolder.RemoveBuffsFromSource(weapon.Id);
                }
            }
        }

        /// <summary>
        /// Only the entity event is posted here, unlike weapon unequips, which also post a
        /// persistent global event.
        /// </summary>
        public void UnequipMagicItem(Entity entity)
        {
            inventoryData.EquippedMagicItemId = null;
            entity.PostSelfEvent(DorvinoEvents.MagicItemChanged, new MagicItemChangedEventArgs { MagicItemId = null });
        }

        /// <summary>
        /// The id is stored and announced without checking that the item is held.
        /// RestoreIvansWeapons does that check before calling.
        /// </summary>
        public void EquipMagicItem(Entity targetEntity, string magicItemId)
        {
            inventoryData.EquippedMagicItemId = magicItemId;
            targetEntity.PostSelfEvent(DorvinoEvents.MagicItemChanged,
                new MagicItemChangedEventArgs { MagicItemId = magicItemId });
        }

        /// <summary>
        /// Candidates are saved stacks whose id contains "magic", and at least one must exist. The
        /// pick uses the exclusive upper bound of Random.Range, like GetRandomWeapon.
        /// </summary>
        public void EquipRandomMagicItem(Entity targetEntity)
        {
            var magicItems = new List<InventoryData.InventoryItem>();

            for (int i = 0; i < this.inventoryData.Items.Count; i++)
            {
                if (this.inventoryData.Items[i].ItemId.Contains("magic"))
                {
                    magicItems.Add(this.inventoryData.Items[i]);
                }
            }

            string randomMagicItem = magicItems[UnityEngine.Random.Range(0, magicItems.Count)].ItemId;
            inventoryData.EquippedMagicItemId = randomMagicItem;
            targetEntity.PostSelfEvent(DorvinoEvents.MagicItemChanged,
                new MagicItemChangedEventArgs { MagicItemId = randomMagicItem });
        }

        /// <summary>
        /// Returns the saved stack, or null when the item is not held.
        /// </summary>
        public InventoryData.InventoryItem GetInventoryItem(string itemId)
        {
            var existing = inventoryData.Items.Find(x => x.ItemId == itemId);
            return existing;
        }

        /// <summary>
        /// Adds to an existing stack or appends a new one. Events go out only when Globals.Instance
        /// exists and sendInventoryChangedNotification is true.
        /// </summary>
        public void AddItem(string itemId, int count = 1, bool sendInventoryChangedNotification = true)
        {
            var existing = inventoryData.Items.Find(x => x.ItemId == itemId);
            if (existing != null)
            {
                existing.Count += count;
            }
            else
            {
                inventoryData.Items.Add(new InventoryData.InventoryItem(itemId, count));
            }

            if (Globals.Instance)
            {
                if (sendInventoryChangedNotification)
                {
                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.InventoryRefreshed);
                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.InventoryChanged);
                }
            }

            // Worth is updated whatever the flag. It uses the definition from
            // Globals.Content.Items, so itemId is expected to exist there: value 4 with count 3
            // adds 12.
            Worth += Globals.Content.Items.GetById(itemId).MonetaryValue * count;
        }

        public int GetItemCount(string itemId)
        {
            var existing = inventoryData.Items.Find(x => x.ItemId == itemId);
            // Returns 0 when there is no stack.
            return existing == null ? 0 : existing.Count;
        }

        /// <summary>
        /// A count of 0 or less always returns true, even with no stack.
        /// </summary>
        public bool HasItem(string itemId, int count = 1)
        {
            return GetItemCount(itemId) >= count;
        }

        /// <summary>
        /// Ids containing "_ore_none" are ignored entirely. Unequipping comes first so buffs and
        /// the HammerChanged events are handled while the hammer still exists. Every saved and
        /// runtime entry with that UniqueId is then removed.
        /// </summary>
        public void RemoveHammer(string hammerId, Entity owner, int amount = 1)
        {
            if (hammerId.Contains("_ore_none"))
            {
                return;
            }

            if (inventoryData.EquippedHammerId != null && inventoryData.EquippedHammerId == hammerId)
            {
                UnequipHammer(owner);
            }

            inventoryData.Weapons.RemoveAll(x => x.UniqueId == hammerId);
            hammers.RemoveAll(x => x.Data.UniqueId == hammerId);


            if (Globals.Instance)
            {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.InventoryChanged);
            }
        }

        /// <summary>
        /// Mirrors RemoveHammer for tools, including the "_ore_none" skip and the unequip before
        /// removal.
        /// </summary>
        public void RemoveTool(string toolId, Entity owner, int amount = 1)
        {
            if (toolId.Contains("_ore_none"))
            {
                return;
            }

            if (inventoryData.EquippedToolId != null && inventoryData.EquippedToolId == toolId)
            {
                UnequipTool(owner);
            }

            inventoryData.Weapons.RemoveAll(x => x.UniqueId == toolId);
            tools.RemoveAll(x => x.Data.UniqueId == toolId);

            if (Globals.Instance)
            {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.InventoryChanged);
            }
        }

        public void ClearFavouriteItems()
        {
            inventoryData.FavouriteItems.Clear(); 
        }

        /// <summary>
        /// Iterates backwards so that RemoveAt does not shift entries not yet visited. Every entry
        /// with this magic item id is removed.
        /// </summary>
        public void RemoveFavouriteMagicItem(string magicItemID)
        {
            if (magicItemID == null)
                return;

            for (int i = inventoryData.FavouriteItems.Count - 1; i >= 0 ; i--)
            {
                if (inventoryData.FavouriteItems[i].MagicItemID != null 
                    && inventoryData.FavouriteItems[i].MagicItemID == magicItemID )
                {
                    inventoryData.FavouriteItems.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes every favourite whose WeaponData has the same UniqueId, iterating backwards for
        /// the same reason as RemoveFavouriteMagicItem.
        /// </summary>
        public void RemoveFavouriteWeapon(WeaponData weaponData)
        {
            if (weaponData == null)
                return;

            for (int i = inventoryData.FavouriteItems.Count - 1; i >= 0; i--)
            {
                if (inventoryData.FavouriteItems[i].WeaponData != null
                    && inventoryData.FavouriteItems[i].WeaponData.UniqueId == weaponData.UniqueId)
                {
                    inventoryData.FavouriteItems.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Searches from the end and stops at the first hit, so only the last-added entry with that
        /// Position is removed.
        /// </summary>
        public void RemoveFavouriteItemAtIndex(int index)
        {
            for (int i = inventoryData.FavouriteItems.Count - 1; i >= 0; i--)
            {
                if (inventoryData.FavouriteItems[i].Position == index)
                {
                    inventoryData.FavouriteItems.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Candidates are weapons that can break and are not yet fragile. Up to count of them are
        /// picked without repeats and made fragile. With two candidates and count 3, both become
        /// fragile and the method returns true.
        /// </summary>
        public bool DoRandomFragileWeapons(Entity owner, int count = 1)
        {
            var weapons = new List<WeaponData>();

            foreach (var hammer in this.Hammers)
            {
                if(hammer.Data.CanBreak() == false)
                    continue;

                if (hammer.Data.IsFragile() == false)
                {
                    weapons.Add(hammer.Data);
                }
            }

            foreach (var tool in this.Tools)
            {
                if (tool.Data.CanBreak() == false)
                    continue;

                if (tool.Data.IsFragile() == false)
                {
                    weapons.Add(tool.Data);
                }
            }

            int c = 0;
            for (; c < count && weapons.Count > 0; ++c)
            {
                var rndWeapon = weapons.RandomElement();
                weapons.Remove(rndWeapon);
                rndWeapon.MakeFragile();
            }

            // True when at least one weapon was made fragile.
            return (c > 0);
        }

        /// <summary>
        /// Reads the slots from DorvinoGame.CurrentGame.Player.Inventory. It skips empty slots,
        /// unknown ids and items marked CannotBeLost, then removes one of a random remaining item.
        /// </summary>
        public bool RemoveRandomEquippedTalisman(Entity owner)
        {
            var allTalismans = DorvinoGame.CurrentGame.Player.Inventory.EquippedTalismans;

            if (allTalismans == null)
            {
                return false;
            }

            var removeableTalismans = new List<Item>();

            foreach (var talismanId in allTalismans)
            {
                if ( string.IsNullOrEmpty(talismanId))
                {
                    continue;
                }

                var itemDef = Globals.Content.Items.GetById(talismanId);
                if (itemDef == null)
                {
                    continue;
                }

                if (itemDef.CannotBeLost)
                {
                    continue;
                }

                removeableTalismans.Add(itemDef);
            }

            if (removeableTalismans.Count == 0)
            {
                return false;
            }

            var randomItem = removeableTalismans.RandomElement();
            if (randomItem != null)
            {
                // RemoveItem takes one from the stack. If that was the last one, RemoveItem also
                // clears the talisman's slot.
                RemoveItem(randomItem.Id, owner);

                if (owner != null)
                {
                    Globals.Instance.GameActions.ShowItemLostNotification(owner.transform.position,
                        randomItem.Type, 0f, "-" + randomItem.DisplayName);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing, not even posting an event, when the item is not held. An amount of -1
        /// removes the whole stack.
        /// </summary>
        public void RemoveItem(string itemId, Entity owner, int amount = 1)
        {
            var existing = inventoryData.Items.Find(x => x.ItemId == itemId);
            if (existing != null)
            {
                if (amount == -1) // Remove all
                {
                    amount = existing.Count;
                }

                existing.Count -= amount;
                // The stack is deleted at zero or below, and the id is then unequipped as magic
                // item and as talisman where it was equipped.
                if (existing.Count <= 0)
                {
                    inventoryData.Items.Remove(existing);

                    if (itemId == inventoryData.EquippedMagicItemId)
                    {
                        UnequipMagicItem(owner);
                    }

                    if (inventoryData.EquipedTalismanIds.Contains(itemId))
                    {
                        UnequipTalisman(itemId, owner);
                    }
                }
                if (Globals.Instance)
                {
                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.InventoryChanged);
                }

                // Uses the amount asked for, which may exceed what the stack held. A stack of 2
                // with value 5 and amount -1 becomes amount 2, so Worth drops by 10.
                Worth -= Globals.Content.Items.GetById(itemId).MonetaryValue * amount;
            }
        }

        /// <summary>
        /// An existing stack's count is overwritten. A missing one is added through AddItem, which
        /// posts its own events, so InventoryChanged goes out twice then. Globals.Instance must be
        /// set here.
        /// </summary>
        public void SetItemCount(string itemId, int count)
        {
            var existing = inventoryData.Items.Find(x => x.ItemId == itemId);
            if (existing != null)
            {
                existing.Count = count;
            }
            else
            {
                AddItem(itemId, count);
            }

            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.InventoryChanged);
        }

        public bool TalismanIsEquiped(string talismanID)
        {
            return this.inventoryData.EquipedTalismanIds.Contains(talismanID);
        }

        /// <summary>
        /// Scans exactly three slots, so EquipedTalismanIds needs at least three entries. The first
        /// matching slot is set to an empty string and the item's Unequip runs.
        /// </summary>
        public bool UnequipTalisman(string talismanID, Entity owner)
        {
            for (int i = 0; i < 3; i++)
            {
                if (this.inventoryData.EquipedTalismanIds[i] == talismanID)
                {
                    this.inventoryData.EquipedTalismanIds[i] = string.Empty;
                    var item = Globals.Content.Items.GetById(talismanID);
                    item.Unequip(owner);
                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.InventoryChanged);
                    return true;
                }
            }

            // Returns false when the talisman is in none of the three slots.
            return false;
        }

        /// <summary>
        /// Fills the first slot that is null or empty and calls the item's Equip. Returns false
        /// when all three slots are taken.
        /// </summary>
        public bool EquipTalisman(string talismanID, Entity owner)
        {
            for (int i = 0; i < 3; i++)
            {
                if (this.inventoryData.EquipedTalismanIds[i] == null ||
                    this.inventoryData.EquipedTalismanIds[i] == string.Empty)
                {
                    this.inventoryData.EquipedTalismanIds[i] = talismanID;
                    var item = Globals.Content.Items.GetById(talismanID);
                    item.Equip(owner);
                    Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.InventoryChanged);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Calls Equip on the entity for each talisman in a slot and for each held item of
        /// Objective type. The slots and stacks are left unchanged.
        /// </summary>
        void RestoreIvansTalismansAndObjectives(Entity zaldezoEntity)
        {
            foreach (var inventoryItemEquiped in this.inventoryData.EquipedTalismanIds)
            {
                if (string.IsNullOrEmpty(inventoryItemEquiped))
                {
                    continue;
                }

                var item = Globals.Content.Items.GetById(inventoryItemEquiped);
                if (item == null)
                {
                    continue;
                }

                item.Equip(zaldezoEntity);
            }

            foreach (var inventoryItemEquiped in this.inventoryData.Items)
            {
                if (string.IsNullOrEmpty(inventoryItemEquiped.ItemId))
                {
                    continue;
                }

                var item = Globals.Content.Items.GetById(inventoryItemEquiped.ItemId);
                if (item == null)
                {
                    continue;
                }

                if (item.Type == Item.ItemType.Objective)
                {
                    item.Equip(zaldezoEntity);
                }
            }
        }
    }
}
