/*
 * Keeps only the barrier children on the room's exit side and removes them on request. The exit
 * direction is fixed to East in Start, so children named east are kept as blocker entities and all
 * others are destroyed. A SkazkaPathRemoveBarrier self event plays a non-looping death animation
 * on each kept blocker.
 */
using System.Collections.Generic;
using UnityEngine;

using dorvino.code.engine;
using dorvino.code.game.map_generation;

namespace dorvino.code.game.behaviours {
    public class PathBlocker : DorvinoBehaviour {
        public GameObject parentRoom;

        List<Entity> blockers;
        private Direction roomExitDir;

        public void Start() {
            roomExitDir = Direction.East;
            List<GameObject> destroyEntities = new List<GameObject>();
            blockers = new List<Entity>();

            for( int i=0; i<transform.childCount; i++) {
                Transform childTransform = transform.GetChild(i);
                // Names are compared with the lowercased enum name, so a child must be named
                // exactly east to be kept.
                if (childTransform.name != roomExitDir.ToString().ToLower()) {
                    destroyEntities.Add(childTransform.gameObject);
                } else {
                    blockers.Add(childTransform.GetComponent<Entity>());
                }
            }

            foreach(GameObject go in destroyEntities) {
                Destroy(go);
            }

            destroyEntities.Clear();
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId) {
                case DorvinoEvents.SkazkaPathRemoveBarrier:
                    SkazkaPathRemoveBarrier(eventArgs);
                    break;
            }
        }

        private void SkazkaPathRemoveBarrier(DorvinoEventArgs eventArgs) {
            // Only the animation is triggered; the blocker entities themselves stay in the list
            // and in the scene.
            foreach (Entity e in blockers) {
                e.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs() {
                    AnimationName = "death",
                    Loop = false
                });
            }
        }
    }
}
