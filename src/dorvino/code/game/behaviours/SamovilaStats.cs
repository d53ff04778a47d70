/*
 * Overrides willpower changes so that, with EscapeOnDeath set, a character whose willpower hits
 * zero flees instead of dying. Without the flag, every change goes to the base CharacterStats
 * logic.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat;
using dorvino.code.game.components;
using dorvino.code.game.enums;
using dorvino.code.game.scriptable_objects.narrative;
using dorvino.code.game.ui;
using dorvino.code.game.utils;
using DG.Tweening;

namespace dorvino.code.game.behaviours
{
    public class SamovilaStats : CharacterStats
    {
        public bool EscapeOnDeath;

        protected override float ChangeWillpower(float delta, bool isLethal = true, Entity attacker = null, bool godMode = false)
        {
            // This branch ignores the lethal, attacker and god-mode arguments. It clamps willpower
            // to the range 0 to MaxWillpower and returns the change actually applied: 5 willpower
            // with a delta of -8 ends at 0 and returns -5.
            if (EscapeOnDeath)
            {
                float lastWillpower = CurrentWillpower;
                CurrentWillpower += delta;
                CurrentWillpower = Mathf.Clamp(CurrentWillpower, 0, this[Stat.MaxWillpower]);
                // At zero, the hurtbox is turned off and the "SamovilaEscape" move starts; the
                // last argument is a mask with only the Enemy layer bit set.
                if(CurrentWillpower <= 0)
                {
                    IsHurtboxDisabled = true;
                    CombatMoves combatMoves = entity.GetComponent<CombatMoves>();
                    combatMoves.ExecuteCombatMove(
                        combatMoveName: "SamovilaEscape",
                        startingAnimation: "escape",
                        1 << LayerMask.NameToLayer("Enemy"));
                }
                return CurrentWillpower - lastWillpower;
            }
            else
            {
                return base.ChangeWillpower(delta, isLethal, attacker, false);
            }
        }
    }
}
