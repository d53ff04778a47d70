/*
 * Gives the wearer BuffToAdd whenever a parry is reported while its active move is
 * TargetCombatMove. On every buff Update it calls ProcessPersistentEvents for ParryEffect, with
 * the uniqueName key and HandleParryEvent as the callback. OnApply must run first, because it
 * caches the wearer's CombatMoves and BuffHolder.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;


namespace dorvino.code.game.buffs
{
    class HealOnShieldParry : BuffEffect
    {
        public Buff BuffToAdd;

        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;
        
        private string uniqueName = "HealOnShieldParry";

        private CombatMoves cm;
        private BuffHolder bh;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            cm = buffTarget.GetComponent<CombatMoves>();
            bh = buffTarget.GetComponent<BuffHolder>();
        }

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            base.OnBuffEvent(eventId, buffTarget, other, hitResults);
            if (eventId == BuffEvent.Update)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ParryEffect, uniqueName,
                    HandleParryEvent);
            }
        }

        private void HandleParryEvent(DorvinoEventArgs eventArgs)
        {
            // No buff is given when no move is active, when a different move is active, or when
            // the wearer has no CombatMoves.
            if (cm && cm.ActiveCombatMove != null &&
                cm.ActiveCombatMove.Settings.Name == TargetCombatMove)
            {
                ParryEffectArgs args = eventArgs as ParryEffectArgs;
                // The buff goes on the wearer's own BuffHolder, not on the parry's target.
                bh.AddBuff(BuffToAdd);
            }
        }
    }
}
