/*
 * Adds BuffToAdd to the wearer for each HelpedOthers event handled. On buff Update events it calls
 * ProcessPersistentEvents with UniqueId and OnHelpedOthers as the callback. OnApply must run
 * first, because it caches the wearer's BuffHolder.
 */
using UnityEngine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat;
using Object = UnityEngine.Object;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Heal when helping others")]
    class HealWhenHelpingOthers : BuffEffect
    {
        public Buff BuffToAdd;
        private BuffHolder buffHolder;
        private const string UniqueId = "HealWhenHelpingOthers";
        
        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            buffHolder = buffTarget.GetComponent<BuffHolder>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null,
            HitResultsEventArgs hitResults = null)
        {
            if (BuffEvent.Update == eventId)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HelpedOthers, UniqueId, OnHelpedOthers);
            }

            base.OnBuffEvent(eventId, buffTarget, other, null);
        }

        private void OnHelpedOthers(DorvinoEventArgs eventArgs)
        {
            // The event arguments are not read, so any HelpedOthers event grants the buff.
            buffHolder.AddBuff(BuffToAdd);
        }
    }
}
