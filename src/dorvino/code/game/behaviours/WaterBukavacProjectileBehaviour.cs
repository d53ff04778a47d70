/*
 * Spawns a swarmer where a projectile is when its animation emits the configured event. The
 * projectile's source entity must carry a WaterBukavacBehaviour that still allows spawning, and no
 * collider on CollisionLayerForSpawnPosition may lie within one unit. The new minion is then
 * registered with that boss, placed under the boss's parent, and set to give no XP or loot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    [RequireComponent(typeof(AnimationPlayback))]
    public class WaterBukavacProjectileBehaviour : DorvinoBehaviour
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;
        
        public List<GameObject> Minion;
        
        public LayerMask CollisionLayerForSpawnPosition;

        protected Collider2D[] hits;
        
        public override void GetReferences()
        {
            base.GetReferences();
            this.hits            = new Collider2D[10];
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            switch (eventId)
            {
                case DorvinoEvents.AnimationEvent:
                    AnimationEventArgs args = eventArgs as AnimationEventArgs;
                    if (args.AnimationEvent == this.AnimationEvent)
                    {
                        // Integer Random.Range excludes the upper bound, so any prefab in the list
                        // can be picked; the list must not be empty.
                        int randomMinionIndex = Random.Range(0, Minion.Count);

                        DMG_SpreadBalisticProjectile projectile = GetComponent<DMG_SpreadBalisticProjectile>();

                        var projSource = projectile.AttackData.SourceEntity;
                
                        // The boss is found through the attack data of the projectile component on
                        // this object, which must be present.
                        WaterBukavacBehaviour bossBehaviour = projSource.GetComponent<WaterBukavacBehaviour>();
                        if(!bossBehaviour || !bossBehaviour.CanSpawnSwarmer())
                        {
                            return;
                        }

                        if(!IsValidSpawnLocation())
                        {
                            return;
                        }

                        GameObject minion = Instantiate(Minion[randomMinionIndex], transform.position, Quaternion.identity);
                        bossBehaviour.AddMinion(minion);
                        // Placing the minion beside the boss rather than under the projectile
                        // keeps it out of the projectile's hierarchy.
                        minion.transform.SetParent(bossBehaviour.transform.parent);

                        EntityDeath denseEntity = minion.GetComponent<EntityDeath>();
                        if(denseEntity)
                        {
                            denseEntity.AwardXP = false;
                            denseEntity.DropLoot = null;
                        }
                    }
                    break;
            }
        }

        private bool IsValidSpawnLocation()
        {
            // Only the count matters; the ten-entry buffer limits how many hits are reported, not
            // the result.
            int hitsCount = Physics2D.OverlapCircleNonAlloc(transform.position, 1f, hits, CollisionLayerForSpawnPosition);
            if (hitsCount == 0)
            {
                return true;
            }

            return false;
        }
    }
}
