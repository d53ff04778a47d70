/*
 * When a rock entity is destroyed, posts a persistent UpdateGridForObject event carrying the
 * bounds of its BoxCollider2D, so the grid can refresh the area the rock covered. It then recycles
 * the rock's GameObject.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    class RockLogic : DorvinoBehaviour
    {
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.Destroyed)
            {
                OnDestroyed(eventArgs);
            }
        }

        private void OnDestroyed(DorvinoEventArgs eventArgs)
        {
            // Reads the collider bounds before recycling, while the rock still stands in its room.
            var box = GetComponent<BoxCollider2D>();
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateGridForObject, new ObstacleColliderBoundsEventArgs() { ColliderBounds = box.bounds });
            this.gameObject.Recycle();
        }
    }
}
