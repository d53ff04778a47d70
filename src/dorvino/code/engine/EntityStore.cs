/*
 * Indexes live entities by id and, for the tags named in TagsToIndex, by tag, so other code can
 * look them up directly. Entity joins through Register once Globals is ready and leaves through
 * Unregister in its OnDestroy. AddTag and RemoveTag keep the tag lists current in between. Only
 * tags present at Awake get a list, and lookups for any other tag find nothing. ComputeStats
 * reports per-type and per-tag counts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using dorvino.code.game;
using dorvino.code.game.utils;

namespace dorvino.code.engine
{
    // it's tied to the scene, which is correct thing
    // to do at the moment
    public class EntityStore : MonoBehaviour
    {
        private Dictionary<int, Entity> entitiesById;
        private Dictionary<String, List<Entity>> entitiesByTag;

        private Dictionary<Type, HashSet<DorvinoComponent>> componentsByType;
        public TagList TagsToIndex;

        private String[] tagsArray;

        public class EntityStoreStats
        {
            public int LiveEntities = 0;
            public List<StringPair> ComponentInstances;
            public List<StringPair> TagInstances;

            public struct StringPair
            {
                public String name;
                public String value;
            }

            public EntityStoreStats()
            {
                ComponentInstances = new List<StringPair>();
                TagInstances = new List<StringPair>();
            }
        }

        private EntityStoreStats storeStats;

        void Awake()
        {
            this.entitiesById = new Dictionary<int, Entity>();
            this.entitiesByTag = new Dictionary<string, List<Entity>>();

            this.componentsByType = new Dictionary<Type, HashSet<DorvinoComponent>>();

            this.storeStats = new EntityStoreStats();

            // TagsToIndex must be assigned before Awake, and a tag listed twice makes
            // Dictionary.Add throw ArgumentException.
            tagsArray = new String[TagsToIndex.Count];
            TagsToIndex.GetTagsList(tagsArray);
            for(int i=0; i < tagsArray.Length; i++)
            {
                this.entitiesByTag.Add(tagsArray[i], new List<Entity>());
            }
            
        }

        public EntityStoreStats ComputeStats()
        {
            if (storeStats == null)
            {
                storeStats = new EntityStoreStats();
            }

            // The same storeStats object is cleared and refilled on each call, so a caller holding
            // an earlier result sees it change.
            storeStats.ComponentInstances.Clear();
            if (this.componentsByType != null)
            {
                foreach (var entry in this.componentsByType)
                {
                    var sp = new EntityStoreStats.StringPair();
                    sp.name = entry.Key.Name;
                    // Counts are stored as text, so a set of 3 components gives "3".
                    sp.value = entry.Value.Count.ToString();
                    storeStats.ComponentInstances.Add(sp);
                }
            }

            storeStats.TagInstances.Clear();
            if (this.entitiesByTag != null)
            {
                foreach (var entry in this.entitiesByTag)
                {
                    var sp = new EntityStoreStats.StringPair();
                    sp.name = entry.Key;
                    sp.value = entry.Value.Count.ToString();
                    storeStats.TagInstances.Add(sp);
                }
            }
            return this.storeStats;
        }

        public void RegisterToTagList(Entity entity, string tag)
        {
            // Unindexed tags are ignored, and an entity already in the list is not added again.
            if (this.entitiesByTag.ContainsKey(tag) && this.entitiesByTag[tag].Contains(entity) == false)
            {
                this.entitiesByTag[tag].Add(entity);
            }
        }

        public void UnregisterFromTagList(Entity entity, string tag)
        {
            if (this.entitiesByTag.ContainsKey(tag) && this.entitiesByTag[tag].Contains(entity))
            {
                this.entitiesByTag[tag].Remove(entity);
            }
        }

        private void RegisterToTagsLists(Entity entity)
        {
            for(int i=0; i < tagsArray.Length; i++)
            {
                string tag = tagsArray[i];
                if (entity.HasTag(tag))
                {
                    // This adds without a Contains check, so it relies on Register being called
                    // once per entity, which Entity's isStarted flag arranges.
                    this.entitiesByTag[tag].Add(entity);
                }
            }
        }

        private void UnregisterFromTagsLists(Entity entity)
        {
            for(int i=0; i < tagsArray.Length; i++)
            {
                string tag = tagsArray[i];
                if (entity.HasTag(tag))
                {
                    this.entitiesByTag[tag].Remove(entity);
                }
            }
        }

        public void Register(Entity entity)
        {
            // The indexer replaces any entity already stored under the same id instead of
            // throwing.
            this.entitiesById[entity.Id] = entity;

            RegisterToTagsLists(entity);
        }

        public void Unregister(Entity entity)
        {
            this.entitiesById.Remove(entity.Id);
            // This uses the entity's tags at this moment, and a tag removed earlier through
            // RemoveTag was already taken out of its list.
            UnregisterFromTagsLists(entity);
        }

        public Entity GetEntityFromId(int entityId)
        {
            Entity result = null;
            if (this.entitiesById.TryGetValue(entityId, out result))
            {
                return result;
            }
            return null;
        }


        public List<Entity> GetEntitiesWithTag(String tag)
        {
            // Returns the store's own list, not a copy. Unlike GetEntityWithTag, an unindexed tag
            // throws KeyNotFoundException here.
            return this.entitiesByTag[tag];
        }

        public Entity GetEntityWithTag(String tag)
        {
            if (this.entitiesByTag.ContainsKey(tag) == false)
            {
                return null;
            }

            if (this.entitiesByTag[tag].Count == 0)
            {
                return null;
            }

            // Returns the earliest registered entity that still holds the tag.
            return this.entitiesByTag[tag][0];
        }
    }

}
