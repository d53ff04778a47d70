/*
 * Attaches an extra on-hit buff to one named combat move of the buffed entity. While the effect is
 * applied it listens to the entity's own events. Each time CombatMoveStarted reports the target
 * move, it adds BuffToAdd to the OnHitBuffs of the Damager on the now-active move, so hits from
 * that move carry the buff.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    class AddBuffToCM : BuffEffect
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;
        
        public Buff BuffToAdd;
        
        private CombatMoves cm;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            buffTarget.RegisterForEvents(OnEntityEvents);
            cm = buffTarget.GetComponent<CombatMoves>();
        }

        /// <summary>
        /// Pairs with the RegisterForEvents in OnApply, so the handler stops receiving move starts
        /// once the buff ends.
        /// </summary>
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
                    if (args.Settings.Name == TargetCombatMove && cm)
                    {
                        // BuffToAdd is added once per start event of the matching move.
                        var dmg = cm.ActiveCombatMove.GetComponent<Damager>();
                        dmg.DamagerData.OnHitBuffs.Add(BuffToAdd);
                    }
                    break;
            }
        }
    }
}
