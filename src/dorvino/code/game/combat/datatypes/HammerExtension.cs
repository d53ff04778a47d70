/*
 * The base asset for hammer extensions. It offers empty virtual hooks named for a hammer's init,
 * update, hit, stop, call and return, and subclasses override only the hooks they need. Every hook
 * receives the hammer, so per-hammer state can be kept on the hammer rather than on the shared
 * asset.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.datatypes
{
    public class HammerExtension : ScriptableObject
    {
        /// <summary>
        /// This is the priority passed with the objectives subclasses set on HammerState. An
        /// objective with a lower priority than the current one is ignored.
        /// </summary>
        public int HammerObjectivesPriority;

        /// <summary>
        /// Does nothing when there is no source entity. The perSecond flag selects the per-second
        /// bad-luck type, which is used for effects charged on every update, instead of the one-off
        /// call cost.
        /// </summary>
        protected void PayBadLuckCost(DMG_FlyingHammer hammer, bool perSecond = false)
        {
            Entity entity = hammer.AttackData.SourceEntity;
            if (entity == null)
            {
                return;
            }
            
            DorvinoEventsHelper.IncreaseBadLuck(entity, perSecond ? PlayerBadLuckController.BadLuckIncreaseType.HammerCallPerSecond : PlayerBadLuckController.BadLuckIncreaseType.HammerCall);
        }

        public virtual void OnInit(DMG_FlyingHammer hammer) { }

        public virtual void OnHammerStopped(DMG_FlyingHammer hammer) { }

        public virtual void OnHammerUpdate(DMG_FlyingHammer hammer) { }

        public virtual void OnHammerHit(DMG_FlyingHammer hammer, Entity other, Vector2 direction) { }

        public virtual void OnHammerCall(DMG_FlyingHammer hammer) { }

        public virtual void OnHammerReturned(DMG_FlyingHammer hammer) { }
    }
}
