/*
 * On top of the base start behaviour, captures the player's equipped tool as secondaryWeapon when
 * the move starts.
 */
using UnityEngine;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_ZaldezoBroom : CombatMoveScript
    {
        Weapon secondaryWeapon;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            secondaryWeapon = DorvinoGame.CurrentGame.Player.Inventory.EquippedTool;
        }
    }
}
