/*
 * Heals the attacker through a buff whenever its attack lands. On each AttackResult event from the
 * source entity whose result is Hit, AddBuff is called with HealBuff on the source's BuffHolder,
 * so every landed hit adds the buff once more.
 */
using UnityEngine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.engine;
using dorvino.code.game.enums;

namespace dorvino.code.game.combat.moves
{
    public class CM_NocnitsaDrainLife : CombatMoveScript
    {
        public Buff HealBuff;
        BuffHolder buffHolder;
        
        public override void OnSourceEntityEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSourceEntityEvent(eventId, eventArgs);
            
            if (eventId != DorvinoEvents.AttackResult) return;
            
            AttackResultEventArgs attackResult = eventArgs as AttackResultEventArgs;
            if (attackResult.Result == AttackResult.Hit)
            {
                buffHolder = sourceEntity.GetComponent<BuffHolder>();
                buffHolder.AddBuff(HealBuff);                
            }
        }
    }
}
