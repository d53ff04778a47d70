/*
 * Tells the character state that the revive is done, whether the move ends normally or is
 * canceled, before the base class handles either case.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.combat.moves
{
	internal class CM_ZaldezoRevive : CombatMoveScript
	{
		public override void OnCanceled()
		{
			var state = sourceEntity.GetComponent<CharacterState>();
			state.OnReviveDone();
			base.OnCanceled();
		}

		public override void OnCombatMoveEnd()
		{
			var state = sourceEntity.GetComponent<CharacterState>();
			state.OnReviveDone();
			base.OnCombatMoveEnd();
		}
	}
}
