/*
 * When this entity is destroyed, posts SkazkaPathRemoveBarrier to barrierRoot with no event
 * arguments.
 */
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class RemoveBarrierOnDeath : DorvinoBehaviour
    {
        /// <summary>
        /// Must be assigned, since the event is posted to it without a null check.
        /// </summary>
        public Entity barrierRoot;
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.Destroyed)
            {
                barrierRoot.PostSelfEvent(DorvinoEvents.SkazkaPathRemoveBarrier, null);
            }
        }
    }
}
