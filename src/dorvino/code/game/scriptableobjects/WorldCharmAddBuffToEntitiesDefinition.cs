/*
 * World charm that keeps a buff on every entity carrying a given tag. Activation buffs all tagged
 * entities that exist now, EntitySpawned events buff newly spawned tagged ones, and deactivation
 * removes the buff by id from all tagged entities. Entities without a BuffHolder are skipped. Each
 * override still calls its base method, so the preprocess-event subscription from
 * WorldCharmDefinition is added and removed with the charm.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.utils;

namespace dorvino.code.game.scriptableobjects
{
    [CreateAssetMenu(
     menuName = "Dorvino/Charms/WorldCharm Entity Buff"
   )]
    public class WorldCharmAddBuffToEntitiesDefinition : WorldCharmDefinition
    {
        [Header("Add Buff to Entities")]
        public string targetEntityTag;
        public Buff buffToAdd;

        /// <summary>
        /// Debug action that adds the buff by id straight to player 0 through GameActions, whether
        /// or not the player has the tag.
        /// </summary>
        [ContextMenu("Debug: Add To Player")]
        public void AddToPlayer()
        {
            Entity player = Globals.Instance.CurentGameState.GetPlayer(0).Entity;
            Globals.Instance.GameActions.AddBuff(player, buffToAdd.Id);
        }

        public override void OnActivated()
        {
            List<Entity> entities = Globals.Instance.EntityStore.GetEntitiesWithTag(targetEntityTag);
            foreach (Entity entity in entities)
            {
                TrySetBuff(entity);
            }

            base.OnActivated();
        }

        public override void OnDeactivated()
        {
            List<Entity> entities = Globals.Instance.EntityStore.GetEntitiesWithTag(targetEntityTag);
            foreach (Entity entity in entities)
            {
                var buffs = entity.GetComponent<BuffHolder>();
                if (buffs)
                {
                    buffs.RemoveBuff(buffToAdd.Id);
                }
            }
            base.OnDeactivated();
        }

        public override void OnEvent(BuffEvent eventId, Entity target, Entity other = null)
        {
            // Only spawn events are handled here; every event is still passed to the base method.
            if(eventId == BuffEvent.EntitySpawned)
            {
                if (target.HasTag(targetEntityTag))
                {
                    TrySetBuff(target);
                }
            }
            base.OnEvent(eventId, target, other);
        }

        private void TrySetBuff(Entity e)
        {
            var buffs = e.GetComponent<BuffHolder>();
            if (buffs)
            {
                buffs.AddBuff(buffToAdd);
            }
        }
    }
}
