/*
 * Turns subject 0 to face left or right toward a target. The target is subject 1, or else the
 * object found by the name in parameter 1. The direction is forced through the subject's
 * MovementData.
 */
using UnityEngine;
using dorvino.code.game.components;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Sets the facing of the subject towards the target.
	/// </summary>
	public class SequencerCommandSetFacing : SequencerCommandDorvinoBase
	{
		public SequencerCommandSetFacing()
		{	}

		protected override void OnStart()
		{
			SetContinueBehaviour(false, true);
			Transform source = GetSubject(0);

			if (source == null)
			{
				EndCommand();
				return;
			}
			Transform target = GetSubject(1);
			if (target == null)
			{
				string targetName =  GetParameter(1);
				
				// GameObject.Find only returns active objects, so an inactive target ends the
				// command.
				GameObject targetNpc = GameObject.Find(targetName);
				target = targetNpc != null ? targetNpc.transform : null;
			}
			
			if (target == null)
			{
				EndCommand();
				return;
			}

			// Only the sign of the x difference counts: a target at x=3 and a source at x=5 give
			// -1, which faces left. Mathf.Sign returns 1 for equal x, which faces right.
			Vector2 npcOrientation = Vector2.right * Mathf.Sign(target.position.x - source.position.x);
			var npcMovement = source.GetComponent<MovementData>();
			if (npcMovement != null)
			{
				npcMovement.ForceFacing(npcOrientation);
			}
			
		}

	}
}
