using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Loops specified anim. Doesn't stop the sequence. intented for idles.its the only way to register a change of idle during dialogue
	/// </summary>
	public class SequencerCommandPlaySpineAnimLoop : SequencerCommandDorvinoBase
	{
		Entity subjectEntity;
		string animationId;
		string followAnimationId;

		public SequencerCommandPlaySpineAnimLoop()
		{
			
		}

		/// <summary>
		/// Sets a looping animation and ends at once without waiting, unlike PlaySpineAnim.
		/// </summary>
		protected override void OnStart()
		{
			subjectEntity = GetSubject(0).GetComponent<Entity>();	
			if (subjectEntity == null)
			{
				EndCommand();
				return;
			}
			animationId = GetParameter(1);
			// Resets to the default continue behaviour, since nothing here waits for completion.
			SetContinueBehaviour(false, false, false);
			DorvinoEventsHelper.ChangeAnimation(subjectEntity, animationId, true);
			EndCommand();
		}
	}
}
