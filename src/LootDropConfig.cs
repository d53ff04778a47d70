using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using dorvino.code.engine;
using dorvino.code.game.items;
using dorvino.code.game.utils;
using dorvino.code.game.behaviours;

/// <summary>
/// Loot table for one source: a chance to drop at all, then currency, item pool or entity-tag
/// categories, plus guaranteed and critical drops.
/// </summary>
[CreateAssetMenu(menuName = "Dorvino/LootDropConfig")]
public class LootDropConfig : ScriptableObject
{
    public const int StartValue = 0;
    public const int EndValue = 100;

    public const int CategoryCurrency = 0;
    public const int CategoryPool = 1;
    public const int CategoryEntity = 2;

    // Probability of actually spawning any item (leads to empty loot drops even if the probabilities are 0)
    [Range(StartValue, EndValue)] [Header("Probability of actually spawning any item")]
    public int DropProbability = 50;

    public bool DropAllCategories;
    /// <summary>
    /// Only rolls in single-category mode when the caller passes a non-empty tag list.
    /// </summary>
    [Range(StartValue, EndValue)] public int EntityItemProbability;

    // Category probabilities. Ideally they should add up to EndValue.
    [Header("Category Probabilities")] [Range(StartValue, EndValue)]
    public int CurrenciesProbability = 50;

    [Range(StartValue, EndValue)] public int ItemPoolProbability = 50;

    // Category settings
    [Header("Category Settings")] [Header("Currencies")]
    public int KopeksMin;

    public int KopeksMax;
    public int BodyPartsMin;
    public int BodyPartsMax;
    public bool IgnoreBodyMultipler;
    public bool IgnoreKopekMultipler;

    [Header("Item Pool Set")]
    public int PoolItemsCount = 1;

    public ItemDropProbability[] Items;


    // Guaranteed drops
    [Header("Guaranteed Drops")] public List<string> GuaranteedDrops;


    // Critical Foods
    [Header("Critical Drops")] public bool CanDropCriticalFood;
    public bool CanDropCriticalOre;

    /// <summary>
    /// Reused buffer indexed by the Category constants; shared across calls on this asset.
    /// </summary>
    private int[] categoryProbabilities = new int[3];
    public int CriticalFoodThreshold = 10;
    [Range(StartValue, EndValue)] public int CriticalFoodProbability = 10;
    [Range(StartValue, EndValue)] public int CriticalOreProbability = 50;

    public void DropItems(Vector3 dropSource, TagList dropTagOptions = null, float KopeksMultiplier = 1f,
        float BodypartsMultiplier = 1f)
    {
        List<string> itemQueue = new List<string>();

        Func<int, int, int> randomInt = UnityEngine.Random.Range;

        // Range is 0..99 here, so DropProbability 100 always drops and 0 never does.
        int doDrop = randomInt(StartValue, EndValue);

        if (doDrop < DropProbability)
        {
            if (DropAllCategories)
            {
                // Roll a die for each selected category.
                DropAll(itemQueue, dropTagOptions, KopeksMultiplier, BodypartsMultiplier);
            }
            else
            {
                // Roll one die to choose a single category to roll from.
                DropSingleCategory(itemQueue, dropTagOptions, KopeksMultiplier, BodypartsMultiplier);
            }
        }

        // Add guaranteed drops
        DropGuaranteed(itemQueue);

        // Critical Drops
        DropCriticalItems(itemQueue);

        // this should be the last thing before spawning.
        Globals.Instance.GameActions.SpawnItemList(itemQueue, dropSource, "drop");
    }

    private void QueueItem(List<string> itemQueue, string itemId)
    {
        itemQueue.Add(itemId);
    }

    // One die per selected category
    private void DropAll(List<string> itemQueue, TagList entityTags, float KopeksMultiplier = 1f,
        float BodypartsMultiplier = 1f)
    {
        // The probability values are not rolled here; every positive category drops.
        if (CurrenciesProbability > 0)
        {
            DropCurrency(itemQueue, KopeksMultiplier, BodypartsMultiplier);
        }

        if (ItemPoolProbability > 0)
        {
            DropPoolItems(itemQueue);
        }

        if (EntityItemProbability > 0)
        {
            DropItemWithAnyTag(itemQueue, entityTags);
        }
    }

    // A single die for all categories, rolling a category that will drop something.
    // Categories with more probability have a higher chance of being selected.
    private void DropSingleCategory(List<string> itemQueue, TagList entityTags, float KopeksMultiplier = 1f,
        float BodypartsMultiplier = 1f)
    {
        categoryProbabilities[CategoryCurrency] = CurrenciesProbability;
        categoryProbabilities[CategoryPool] = ItemPoolProbability;
        // Zero weight means entity drops are never chosen without tags, and the roll goes to
        // currency or pool.
        categoryProbabilities[CategoryEntity] = entityTags != null && entityTags.Count > 0
            ? EntityItemProbability
            : 0; // If the entity has no tag, don't add this one, as there is no item to grab.

        Func<int, int> getPoolHeaviness = (x) => x;
        Func<int, int, int> randomInt = UnityEngine.Random.Range;

        // Only one category will drop items.
        switch (categoryProbabilities.RandomWeightedIndex(getPoolHeaviness, randomInt))
        {
            case CategoryCurrency:
                DropCurrency(itemQueue, KopeksMultiplier, BodypartsMultiplier);
                break;

            case CategoryPool:
                DropPoolItems(itemQueue);

                break;

            case CategoryEntity:
                DropItemWithAnyTag(itemQueue, entityTags);
                break;
        }
    }

    private void DropGuaranteed(List<string> itemQueue)
    {
        if (GuaranteedDrops == null) return;
        
        foreach (var itemId in GuaranteedDrops)
        {
            itemQueue.Add(itemId);
        }
    }
        
    // Critical Drops
    private void DropCriticalItems(List<string> itemQueue)
    {
        // Iron ore is only offered while the player holds none.
        if (CanDropCriticalOre
            && !DorvinoGame.CurrentGame.Player.Inventory.HasItem("ore_iron")
            && MathHelpers.Chance100(CriticalOreProbability))
        {
            itemQueue.Add("ore_iron");
        }

        // Bread is checked before stats are read; this block assumes a current player with
        // CharacterStats.
        if (CanDropCriticalFood && Globals.Instance != null
            && !DorvinoGame.CurrentGame.Player.Inventory.HasItem("magic_bread"))
        {
            var playerReference = Globals.Instance.CurentGameState.GetPlayer(0);
            var stats = playerReference.Entity.GetComponent<CharacterStats>();

            if (stats.CurrentWillpower <= CriticalFoodThreshold
                && MathHelpers.Chance100(CriticalFoodProbability))
            {
                itemQueue.Add("magic_bread");
            }

            // At 5 willpower or less tuica drops every time, with no chance roll, alongside the
            // possible bread.
            if (stats.CurrentWillpower <= 5)
            {
                itemQueue.Add("magic_tuica");
            }
        }
    }

    private void DropCurrency(List<string> itemQueue, float KopeksMultiplier = 1f, float BodypartsMultiplier = 1f)
    {
        if (IgnoreBodyMultipler)
            BodypartsMultiplier = 1f;
        if (IgnoreKopekMultipler)
            KopeksMultiplier = 1f;


        // Kopeks
        int kopekDrops = UnityEngine.Random.Range(Mathf.CeilToInt(KopeksMin * KopeksMultiplier),
            Mathf.CeilToInt(KopeksMax * KopeksMultiplier));

        for (int i = 0; i < kopekDrops; i++)
        {
            itemQueue.Add("item_coin_pickup");
        }

        // Body parts
        int bodyPartDrops = UnityEngine.Random.Range(Mathf.CeilToInt(BodyPartsMin * BodypartsMultiplier),
            Mathf.CeilToInt(BodyPartsMax * BodypartsMultiplier));
        for (int i = 0; i < bodyPartDrops; i++)
        {
            // Integer Range(1, 5) picks a variant from 1 to 4.
            string body_id = "item_body_part_pickup_version_" + UnityEngine.Random.Range(1, 5).ToString();
            itemQueue.Add(body_id);
        }
    }

    private void DropItemWithAnyTag(List<string> itemQueue, TagList entityTags)
    {
        if (entityTags == null || entityTags.Count == 0)
            return;

        // Choose an item based on the tags the entity has
        List<Item> matchingItems = Globals.Content.Items.GetItemsWithAnyTags(entityTags).ToList();

        if (matchingItems.Count() == 0)
            return;

        // Picks an item weighted by its SpawnProbability.
        Item selectedItem = matchingItems.RandomWeightedElement(
            x => x.SpawnProbability,
            UnityEngine.Random.Range);

        if (selectedItem == null)
        {
            return;
        }

        itemQueue.Add(selectedItem.Id);
    }


    // List and randomly choose items with compatible tags
    // Add chosen item to the spawn queue 
    private void DropPoolItems(List<string> itemQueue)
    {
        for (int i = 0; i < PoolItemsCount; i++)
        {
            DropPoolItem(itemQueue);
        }
    }

    private void DropPoolItem(List<string> itemQueue)
    {
        Func<int, int, int> randomInt = UnityEngine.Random.Range;

        // Choose a pool based on its probability
        ItemDropProbability selectedPoolToDrop =
            Items.RandomWeightedElement(x => x.DropProbability, randomInt);

        if (selectedPoolToDrop == null)
        {
            DorvinoDebug.LogError("Could not select item pool for: " + name);
            return;
        }

        if (Globals.Content == null)
        {
            DorvinoDebug.LogError("Cotent Library is not loaded");
            return;
        }

        // from here we choose an item based on its required tags
        var itemsLib = Globals.Content.Items;


        // An explicit list counts with one or more ids; an empty list falls back to tag matching
        // through RequiredTags.
        if (selectedPoolToDrop.ItemIds != null && selectedPoolToDrop.ItemIds.Length > 0)
        {
            // Ids are weighted by the item library's rarity value for each id.
            string selectedId = selectedPoolToDrop.ItemIds.RandomWeightedElement(x => itemsLib.GetItemRarity(x), randomInt);

            if (string.IsNullOrEmpty(selectedId))
                return;
            
            itemQueue.Add(selectedId);
        }
        else
        {
            // Get all items that have the tags needed
            var queried = itemsLib.GetItemsWithTags(selectedPoolToDrop.RequiredTags);
            List<Item> matchingItems = queried.ToList();

            if (matchingItems.Count() == 0)
                return;

            Item selectedItem = matchingItems.RandomWeightedElement(
                x => x.SpawnProbability,
                randomInt);

            if (selectedItem == null)
            {
                return;
            }

            itemQueue.Add(selectedItem.Id);
        }
    }
}

/// <summary>
/// One weighted pool: either a list of item ids or, failing that, the tags an item must have.
/// </summary>
[System.Serializable]
public class ItemDropProbability
{
    [Range(LootDropConfig.StartValue, LootDropConfig.EndValue)] public int DropProbability = 100;
    public TagList RequiredTags;
    public string[] ItemIds;
}
