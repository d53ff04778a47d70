/*
 * Applies a buff to entities standing in a circle around the object, checking overlaps every
 * update and applying again to each entity once SpawnInterval of that entity's game time has
 * passed since its last application. The cloud recycles itself after Lifetime. When SetCloudSource
 * links it to a combat encounter in the source's room, it can strip its buff from every entity it
 * touched and recycle when that encounter is cleared.
 */
using System.Collections.Generic;
using System.Linq;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.behaviours
{
    class BuffCloud : DorvinoBehaviour
    {
        [Header("0 for unlimited cloud fun")]
        public float Lifetime;
        public float SpawnInterval;

        public Vector3 ColliderOffset;
        public float Radius;
        public LayerMask CollisionLayer;

        public Buff Buff;
        public float BuffLifeTime;

        public bool RemoveEffectOnEncounterClear;


        private float elapsedTime;

        /// <summary>
        /// Overlap results go into this fixed buffer, so a single check sees at most 10 colliders.
        /// </summary>
        private Collider2D[] hits;
        /// <summary>
        /// An entity enters both collections on its first overlap and is never removed, so its
        /// timer keeps running after it leaves the cloud, and it is buffed again at once on return
        /// if SpawnInterval has passed.
        /// </summary>
        private Dictionary<Entity, float> hitsTimed;
        private List<Entity> entitiesHit;

        private CombatEncounter combatEncounter;

        Entity cloudSource;

        public override void GetReferences()
        {
            base.GetReferences();
            hits = new Collider2D[10];
            hitsTimed = new Dictionary<Entity, float>();
            entitiesHit = new List<Entity>();
        }

        /// <summary>
        /// Starts the room's combat encounter as soon as the cloud is linked; without this call
        /// there is no encounter, and RemoveEffectOnEncounterClear has no effect.
        /// </summary>
        public void SetCloudSource(Entity cloudSource)
        {
            this.cloudSource = cloudSource;
            combatEncounter = DorvinoRoom.GetComponentInSameRoom<CombatEncounter>(cloudSource.transform);
            if (combatEncounter)
            {
                combatEncounter.Entity.RegisterForEvents(OnCombatEvent);
                combatEncounter.StartCombat();
            }            
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            CheckCollisions();

            // Each timer advances by its own entity's elapsed game time, so a slowed entity is
            // buffed again less often in real time.
            foreach (var entity in entitiesHit)
            {
                hitsTimed[entity] += DorvinoTime.GetElapsedGameTime(entity);
            }

            elapsedTime += DorvinoTime.GetElapsedGameTime(entity);
            if (Lifetime != 0 && elapsedTime >= Lifetime)
            {
                gameObject.Recycle();
            }
        }

        private void CheckCollisions()
        {
            DorvinoDebug.DrawCircle(transform.position + ColliderOffset, Radius, Color.green);
            var numHits = Physics2D.OverlapCircleNonAlloc(transform.position + ColliderOffset,
                Radius, hits, CollisionLayer);

            for (int i = 0; i < numHits; i++)
            {
                if (hits[i] == null) return;

                Entity e = hits[i].GetComponent<Entity>();
                if (e == null || e.IsDead) continue;

                if (entitiesHit.Contains(e))
                {
                    // With SpawnInterval 2, an entity is buffed on entry; once its timer reaches 2
                    // it is buffed again and the timer goes back to 0.
                    if (hitsTimed[e] >= SpawnInterval)
                    {
                        ApplyEffectOnEntity(e);
                        hitsTimed[e] = 0;
                    }
                }
                else
                {
                    entitiesHit.Add(e);
                    hitsTimed.Add(e, 0f);
                    ApplyEffectOnEntity(e);
                }
            }
        }

        /// <summary>
        /// Entities without a BuffHolder stay tracked but receive nothing; the buff is added with
        /// no source and lasts BuffLifeTime.
        /// </summary>
        protected virtual void ApplyEffectOnEntity(Entity entity)
        {
            BuffHolder buffHolder = entity.GetComponent<BuffHolder>();
            if (buffHolder == null) return;

            buffHolder.AddBuff(Buff, null, BuffLifeTime);
        }

        public override void OnDestroy()
        {
            if (combatEncounter != null)
                combatEncounter.Entity.UnregisterFromEvents(OnCombatEvent);
            
            base.OnDestroy();
        }

        private void OnCombatEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.CombatEncounterCleared)
            {
                if (RemoveEffectOnEncounterClear)
                {
                    // Covers every entity ever hit, not only those still inside the circle.
                    foreach (var entity in entitiesHit)
                    {
                        BuffHolder buffHolder = entity.GetComponent<BuffHolder>();
                        if (buffHolder)
                            buffHolder.RemoveBuff(Buff.Id);
                    }
                   gameObject.Recycle();
                }
            }
        }
    }
}
