/*
 * Debug aid that gives entities a "health_bar" child object. When enabled, it covers every entity
 * already tagged "enemy" or "zaldezo". Each update, it also covers entities from pending spawn
 * events, whatever their tags. Entities without CharacterStats are skipped. An existing health_bar
 * child is reactivated rather than duplicated; otherwise an empty object with that name is
 * parented to the entity.
 */
using TMPro;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.entitysystems
{
    class CombatDebugSystem : DorvinoSystem
    {
        public Sprite WhiteSprite;
        public Font DamageFont;
        public ScaledCurve TextSpeed;

        private const string UniqueName = "combat_debug_system";

        void OnEnable()
        {
            AddHealthBarOnEntitiesWithTag("enemy");
            AddHealthBarOnEntitiesWithTag("zaldezo");
        }

        private void OnDisable()
        {
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // Spawn events cover entities created after OnEnable's tag scan.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntitySpawned, UniqueName, OnEntitySpawned);
        }

        private void OnEntitySpawned(DorvinoEventArgs eventArgs)
        {
            var ea = eventArgs as EntityRefEventArgs;

            var entity = ea.entity;

            AddHealthBarToEntity(entity);
        }

        private void AddHealthBarOnEntitiesWithTag(string entityTag)
        {
            var entities = Globals.Instance.EntityStore.GetEntitiesWithTag(entityTag);
            foreach (var entity in entities)
            {
                AddHealthBarToEntity(entity);
            }
        }

        private void AddHealthBarToEntity(Entity entity)
        {
            var stats = entity.GetComponent<CharacterStats>();
            if (!stats)
            {
                return;
            }

            // Looks only at direct children with that exact name.
            var existingHealthBar = entity.transform.Find("health_bar");
            if (existingHealthBar)
            {
                // Reactivating matters when the bar was hidden earlier, for example after the
                // system was re-enabled.
                existingHealthBar.gameObject.SetActive(true);
                return;
            }

            if (entity.transform.Find("health_bar") != null)
            {
                return;
            }

            var healthBarContainer = new GameObject("health_bar");
            // Passing false keeps the new object's local position at zero, so it sits at the
            // entity's origin.
            healthBarContainer.transform.SetParent(entity.transform, false);
        }
    }
}
