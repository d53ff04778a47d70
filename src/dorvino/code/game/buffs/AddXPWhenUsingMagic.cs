/*
 * Grants XPGain experience each time an item-consumed event is handled while the buff is active.
 * On apply it stores the target and caches its CharacterStats. On every Update buff event it has
 * the global event system process persistent ItemConsumed events under UniqueId, with
 * OnMagicItemConsumed as the handler.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    ///<summary>
    /// This buffs adds XP when using magic.
    ///</summary>
    
    [AddComponentMenu("Dorvino/Buffs/Buff - Add XP when using magic")]
    class AddXPWhenUsingMagic : BuffEffect
    {
        CharacterStats state;
        private const string UniqueId = "AddXPWhenUsingMagic";
        public float XPGain = 10;
        Entity buffTarget;
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);

            this.buffTarget = buffTarget;
            state = buffTarget.GetComponent<CharacterStats>();
        }
        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            if (eventId == BuffEvent.Update)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ItemConsumed, UniqueId, OnMagicItemConsumed);
            }
            // The base call receives eventId, the target and other; hitResults is not forwarded.
            base.OnBuffEvent(eventId, buffTarget, other);

        }

        void OnMagicItemConsumed(DorvinoEventArgs eventArgs)
        {
            // Skips events handled before OnApply has run, or when the target has no
            // CharacterStats component.
            if(state == null || buffTarget == null)
            {
                return;
            }

            state.AddXP(XPGain);
        }
    }
}
