/*
 * Holds Kikimora VFX entities and recycles itself once no children are left; GoToDeathState
 * switches every child entity to a one-shot death animation.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    class KikimoraManagerVFX: MonoBehaviour
    {
        public void Update()
        {
            // Runs every frame, so an empty container is recycled on its first update.
            if (transform.childCount == 0)
                transform.Recycle();
        }

        public void GoToDeathState()
        {
            var entities = GetComponentsInChildren<Entity>();

            foreach (Entity entity in entities)
            {
                entity.PostSelfEvent(DorvinoEvents.AnimationChanging,
                    new AnimationChangingEventArgs()
                    {
                        AnimationName = "death",
                        Loop = false
                    });
            }
        }
    }
}
