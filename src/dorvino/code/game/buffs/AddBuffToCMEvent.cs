/*
 * Gives the buffed entity itself a buff each time it starts one named combat move. OnApply
 * subscribes to the entity's events and caches its BuffHolder, and OnRemoved unsubscribes. In
 * between, every CombatMoveStarted whose settings name equals TargetCombatMove calls AddBuff with
 * BuffToAdd.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class AddBuffToCMEvent : BuffEffect
    {
        /// <summary>
        /// Inspector dropdown for the move name; the match at move start is an exact string
        /// comparison.
        /// </summary>
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;
        
        public Buff BuffToAdd;
        private BuffHolder buffHolder;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            buffTarget.RegisterForEvents(OnEntityEvents);
            buffHolder = buffTarget.GetComponent<BuffHolder>();
        }

        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            
            buffTarget.UnregisterFromEvents(OnEntityEvents);
        }
        
        void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            switch (eventId)
            {
                case DorvinoEvents.CombatMoveStarted:
                    var args = (eventArgs as CombatMoveEventArgs);
                    if (args.Settings.Name == TargetCombatMove)
                    {
                        buffHolder.AddBuff(BuffToAdd);
                    }
                    break;
            }
        }
    }
}
