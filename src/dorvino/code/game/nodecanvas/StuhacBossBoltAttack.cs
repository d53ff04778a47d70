/*
 * Action task that starts the StuhacBossBolts combat move with the shoot_frost_bolt animation and
 * then succeeds. The move comes from the CombatMoves of Combatant, or of the agent when Combatant
 * has no value, and it is aimed at Target's transform when Target is set. It then sets the active
 * move's bolt count to a random integer between MinBolts and MaxBolts inclusive.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.moves;
using dorvino.code.game.utils;

using UnityEngine;

namespace dorvino.code.game.nodecanvas
{
	[Category("Dorvino")]
	[Name("Stuhac Boss Bolt Attack")]
	[Icon("dorvino")]
	public class StuhacBossBoltAttack : ActionTask{
		public BBParameter<GameObject> Combatant;
		public BBParameter<GameObject> Target;
		public BBParameter<LayerMask> TargetLayer;
		public BBParameter<int> MinBolts;
		public BBParameter<int> MaxBolts;
		CombatMoves combatMoves;
		protected override void OnExecute ()
		{
			var combatant = Combatant.value ?? agent.gameObject;

			if(combatMoves == null)
			{
				// CombatMoves is cached on the first execute; later executes reuse it even if
				// Combatant points elsewhere.
				combatMoves = combatant.GetComponent<CombatMoves>();
			}

			Transform target = null;
			if(!Target.isNull)
			{
				target = Target.value.transform;
			}
            combatMoves.ExecuteCombatMove("StuhacBossBolts", "shoot_frost_bolt", TargetLayer.value, target);
			var activeMove = combatMoves.ActiveCombatMove;
			if(activeMove)
			{
				var move = activeMove.GetComponent<CM_StuhacBossBolt>();
				// Integer Random.Range excludes its upper bound, hence the +1: with MinBolts 2 and
				// MaxBolts 4 the count is 2, 3 or 4.
				move.NumberOfBolts = Random.Range(MinBolts.value, MaxBolts.value+1);
			}
			EndAction(true);
		}
	}
}
