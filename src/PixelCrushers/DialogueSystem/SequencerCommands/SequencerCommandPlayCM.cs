/*
 * Runs a combat move on subject 0 and keeps the sequence waiting until that move ends. OnStart
 * registers for the subject's events and then tells its CombatMoves to execute the move named by
 * parameter 1, using the animation in parameter 2. OnSubjectEvent ends the command only on a
 * CombatMoveEnded whose name matches the move. OnEnded unregisters the handler.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.components;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Executes a combat move on the subject and waits until it has ended.
	/// </summary>
	public class SequencerCommandPlayCM : SequencerCommandDorvinoBase
	{
		Entity subjectEntity;
		string moveId;
		string CManimation;
		
		public SequencerCommandPlayCM()
		{
			
		}
		
		protected override void OnStart()
		{
			SetContinueBehaviour(true, true);
			subjectEntity = GetSubject(0).GetComponent<Entity>();
			if (subjectEntity == null)
			{
				EndCommand();
				return;
			}
			moveId = GetParameter(1);
			CManimation = GetParameter(2);
			// The handler is registered before the move runs, so an end event raised during
			// ExecuteCombatMove is still seen.
			subjectEntity.RegisterForEvents(OnSubjectEvent);
			var moves = subjectEntity.GetComponent<CombatMoves>();
			moves.ExecuteCombatMove(moveId,CManimation);
		}

		public void OnSubjectEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			if (eventId != DorvinoEvents.CombatMoveEnded)
			{
				return;
			}
			
			var cmeArgs = eventArgs as CombatMoveEndedEventArgs;
			
			// End events from other moves on the same entity are ignored.
			if (cmeArgs.Name != moveId)
			{
				return;
			}
			
			EndCommand();	
		}
		
		protected override void OnEnded()
		{
			if (subjectEntity != null)
			{
				subjectEntity.UnregisterFromEvents(OnSubjectEvent);
				subjectEntity = null;
			}
		}
	}
}
