/*
 * Handles the player's attempts to pick up world objects. The list of "pickable_object" entities
 * is taken once in GetReferences and shrinks only through RemovePickableObjectFromPool events.
 * Each frame both persistent event queues are processed under the same key. A pickup takes the
 * single closest entity, refuses an enemy unless it is stunned, and, within PickupRange, stores it
 * in the player's HeldObjectData, requests the throw combat move and tells the object it was
 * picked up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    class WorldObjects : DorvinoBehaviour {
        List<Entity> allObjects;
        public float PickupRange;

        public override void GetReferences() {
            base.GetReferences();
            // This is a snapshot, so entities tagged later are not added.
            allObjects = Globals.Instance.EntityStore.GetEntitiesWithTag("pickable_object").ToList();
        }
        
        public override void OnUpdate() {
            base.OnUpdate();
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.PlayerTriedToPickupObject, "worls_objects_pickup", OnPlayerPickingUpObject);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.RemovePickableObjectFromPool, "worls_objects_pickup", RemovePickableEntityFromPool);
        }

        public void RemovePickableEntityFromPool(DorvinoEventArgs eventArgs) {
            var pickableEntity = (eventArgs as RemovePickableObjectFromPoolEventArgs).PickableEntity;
            // Removing an entity that is not in the list leaves the list unchanged.
            allObjects.Remove(pickableEntity);
        }
        
        public void OnPlayerPickingUpObject(DorvinoEventArgs eventArgs) {
            var player = (eventArgs as PlayerEventArgs).Player;

            // Starting at MaxValue lets the first object win. An empty list leaves picked null,
            // and the method returns.
            float closest = float.MaxValue;
            Entity picked = null;
            foreach(Entity object_entity in allObjects) {   // find closest pickable
                float dist = DorvinoMath.IsometricDistanceHack(player.transform.position, object_entity.transform.position);
                if (dist < closest) {
                    closest = dist;
                    picked = object_entity;
                }
            }

            if (picked == null)
                return;

            // Only the closest object is considered, so a non-stunned enemy nearest the player
            // blocks the pickup even if another object is in range. An enemy without
            // CharacterState can still be picked.
            if (picked.HasTag("enemy")) {   // if picked enemy only if ready to be picked
                CharacterState cs = picked.GetComponent<CharacterState>();
                if ( (cs != null) && (!cs.HasActiveState(LifecycleState.Stunned) )) {
                    return;
                }
            }

            // The check is strictly less than PickupRange, measured with the same isometric
            // distance used to choose the object.
            if (closest < PickupRange) {
                PickupObject(player, picked);
            }
        }

        private void PickupObject(Entity zaldezo, Entity worldObject) {

            HeldObjectData holded = zaldezo.GetComponent<HeldObjectData>();
            holded.Object = worldObject;

            zaldezo.PostSelfEvent(DorvinoEvents.CombatMoveRequested, new ZaldezoCombatMoveChangingEventArgs() {
                CombatMoveAction = "Item",
                CombatMoveName = "ZaldezoThrowObject"
            });

            worldObject.PostSelfEvent(DorvinoEvents.ItemPickedUp, new ItemPickedUpEventArgs() {
                PickedItemPosition = worldObject.transform.position
            });
        }
    }
}
