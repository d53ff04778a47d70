/*
 * Keeps item definitions that are looked up by their Id field. It also filters items by tags,
 * usually limited to unlocked items, and picks items at random.
 */
using System.Collections.Generic;
using System.Linq;
using dorvino.code.engine;
using dorvino.code.game.items;
using UnityEngine;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class ItemsLibrary : ContentTypeLibrary<Item>
    {
        public GameObject WorldItemTemplate;

        /// <summary>
        /// Matches Item.Id rather than the object name, and null entries never match.
        /// </summary>
        protected override bool HasId(Item item, string id)
        {
            return item != null && item.Id == id;
        }

        /// <summary> Returns Items probability to spawn, 100 - always spawned, 0 - never </summary>
        public int GetItemRarity(string id)
        {
            // A missing item gives 0, the same as never spawning, and GetById logs a warning for
            // it.
            Item item = GetById(id);
            if (item == null)
            {
                return 0;
            }
            return item.SpawnProbability;
        }

        public IEnumerable<Item> GetItemsWithAnyTags(TagList tagsList)
        {
            // Where is lazy, so the filter runs only when the result is enumerated and sees the
            // list as it is at that time; locked items are excluded.
            return Items.Where(x => x != null && x.Tags.HasAny(tagsList) && x.IsUnlocked());
        }

        public IEnumerable<Item> GetItemsWithTags(TagList requiredTags, TagList excludedTags = null)
        {
            return Items.Where(x => x != null && x.Tags.HasAndExcludes(requiredTags, excludedTags) && x.IsUnlocked());
        }

        public IEnumerable<Item> GetItemsWithTag(string tag)
        {
            // Unlike the two methods above, this one does not check IsUnlocked.
            return Items.Where(x => x != null && x.Tags.HasTag(tag));
        }

        public Item GetRandomItem()
        {
            // The pick is uniform over all entries, including null ones.
            int rand = Random.Range(0, Items.Count);
            return Items[rand];
        }

    }
}
