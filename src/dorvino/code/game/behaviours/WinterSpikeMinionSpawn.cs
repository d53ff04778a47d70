/*
 * Spawns one Minion at this object's position through the object-pool Spawn extension when the
 * death animation fires its Start event.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;
using static dorvino.code.game.utils.ObjectPoolExtensions;

namespace dorvino.code.game.behaviours
{
    public class WinterSpikeMinionSpawn : DorvinoBehaviour
    {
        public GameObject Minion;
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId)
            {
                case DorvinoEvents.AnimationEvent:
                    var animArgs = eventArgs as AnimationEventArgs;
                    if (animArgs.AnimationName == "death" && animArgs.AnimationEvent == "Start")
                    {
                        // The spawned object is not used further; the spawn call alone positions
                        // it.
                        var minion = Minion.Spawn(transform.position);
                    }
                    break;
            }
        }

    }
}
