/*
 * Restores stamina when the target is credited with killing an entity tagged unclean. Instead of
 * using a buff kill event, it polls global EntityKilled events on each Update under UniqueName.
 * OnEntityKilled then filters them by killer and victim tag.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Recover willpower when killing others")]
    class RestoreStaminaWhenKillingUnholy : BuffEffect {
        public float StaminaRestored = 10;

        const string UniqueName = "RestoreStaminaWhenKillingUnholy";
        Entity buffTarget;
        DorvinoBusSystem.FrameEventCallback OnEntityKilled_cb;

        CharacterStats charStats;

        public override void OnApply(Entity buffTarget, float buffDuration) {
            base.OnApply(buffTarget, buffDuration);

            // The callback delegate is created once here and reused on each poll, which avoids
            // building a new delegate every frame. OnApply must therefore run before the first
            // Update.
            OnEntityKilled_cb = OnEntityKilled;
            this.buffTarget = buffTarget;
            charStats = buffTarget.GetComponent<CharacterStats>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null) {
            if(eventId == BuffEvent.Update) {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityKilled, UniqueName, OnEntityKilled_cb);                
            }

            base.OnBuffEvent(eventId, buffTarget, other);
        }

        void OnEntityKilled(DorvinoEventArgs eventArgs) {
            EntityKilledEventArgs args = eventArgs as EntityKilledEventArgs;

            // The victim must carry the unclean tag and the killer must be this buff's target.
            // Each reference is also checked for presence before use.
            if (args.Entity && args.Entity.HasTag("unclean") && buffTarget && args.Killer && args.Killer == buffTarget && charStats) {
                charStats.RecoverStamina(StaminaRestored);
            }
        }
    }
}
