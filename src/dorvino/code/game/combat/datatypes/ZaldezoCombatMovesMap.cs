/*
 * An asset holding an ordered list of combat move declarations; AddNewCombatMoveInput appends a
 * default declaration to the end of that list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace dorvino.code.game.combat.datatypes
{
    public class ZaldezoCombatMovesMap : ScriptableObject
    {
        public List<ZaldezoCombatMoveDeclaration> CombatMoves = new List<ZaldezoCombatMoveDeclaration>();

        public void AddNewCombatMoveInput()
        {
            CombatMoves.Add(new ZaldezoCombatMoveDeclaration());
        }
    }
}
