/*
 * Adds a buff to the buffed entity each time a ReputationChanged event names that entity and the
 * configured personality ID. OnApply builds the callback and caches the target and its BuffHolder.
 * Each Update buff event then drains the persistent ReputationChanged events through that
 * callback, keyed by uniqueName.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Add buff on personality event")]
    class AddBuffOnPersonalityIncreased : BuffEffect
    {
        public string TargetPersonalityID;
        
        public Buff BuffToBeAppliedOnHit;
        private BuffHolder bh;
        private Entity buffTarget;
        DorvinoBusSystem.FrameEventCallback HandlePersonalityEvent_cb;
        // This is id to make sure we only register one listener per buff type, not for each buff we add to enemies
        string uniqueName = "AddBuffOnPersonalityIncreased";
        
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            HandlePersonalityEvent_cb = HandlePersonalityEvent;
            base.OnApply(buffTarget, buffDuration);
            this.buffTarget = buffTarget;
            // Cached once at apply time; if the target has no BuffHolder, the handler adds
            // nothing.
            bh = buffTarget.GetComponent<BuffHolder>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);

            switch (eventId)
            {
                case BuffEvent.Update:
                    Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ReputationChanged, uniqueName, HandlePersonalityEvent_cb);
                    break;
            }
        }

        private void HandlePersonalityEvent(DorvinoEventArgs eventArgs)
        {
            var args = eventArgs as ReputationChangedEventArgs;
            // Any reputation change for that ID qualifies; the code does not check whether the
            // value went up or down.
            if (args.Target == buffTarget && args.PersonalityID == TargetPersonalityID
                && bh)
                bh.AddBuff(BuffToBeAppliedOnHit);
        }
    }
}
