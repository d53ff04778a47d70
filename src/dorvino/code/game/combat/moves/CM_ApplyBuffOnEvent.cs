/*
 * On the configured animation event, adds Buff to the caster. The caster must carry a BuffHolder,
 * because the lookup result is used without a check.
 */
using UnityEngine;
using dorvino.code.game.combat.datatypes;
using static dorvino.code.game.Strings;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    class CM_ApplyBuffOnEvent : CombatMoveScript
    {
        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (eventName == AnimantionEvent)
            {
                var buffHolder = sourceEntity.GetComponent<buffs.BuffHolder>();
                buffHolder.AddBuff(Buff);
            }
        }
        public buffs.Buff Buff;

        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimantionEvent;
    }
}
