/*
 * Interrupts a channeling attack when the entity is hit. On each Hit event, if the active combat
 * move is named "SamovilaIrinaChanneling", it starts the "Staggered" move with the
 * "stagger_during_channeling" animation.
 */
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.enums;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;

namespace dorvino.code.game.behaviours
{
    public class SamovilaIrinaBehaviour : DorvinoBehaviour
    {
        private CombatMoves cm;

        public override void GetReferences()
        {
            base.GetReferences();
            cm = GetComponent<CombatMoves>();
        }
        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if(eventId == DorvinoEvents.Hit)
            {
                // cm comes from GetReferences and is null when there is no CombatMoves component;
                // ActiveCombatMove is null when no move is running.
                if(cm != null && cm.ActiveCombatMove != null)
                {
                    if(cm.ActiveCombatMove.Settings.Name == "SamovilaIrinaChanneling")
                    {
                        cm.ExecuteCombatMove("Staggered", "stagger_during_channeling", 0);
                    }
                }
            }
        }
    }
}
