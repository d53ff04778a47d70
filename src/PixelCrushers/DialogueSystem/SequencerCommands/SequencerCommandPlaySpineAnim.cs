/*
 * Plays a Spine animation on a subject and, by default, keeps the sequence waiting until it
 * completes. OnStart finds the SkeletonAnimation among the subject's children and the Entity on
 * that same object, registers for the entity's events and changes its animation. OnSubjectEvent
 * ends the command on a "Complete" animation event for that animation, and first starts the
 * optional follow-up animation. OnEnded unregisters the handler.
 */
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Spine Animation after Entity is ready. Stops and register on Entity Event
	/// </summary>
	public class SequencerCommandPlaySpineAnim : SequencerCommandDorvinoBase
	{
		Entity skeletonEntity;
		string animationId;
		string followAnimationId;
		
		public SequencerCommandPlaySpineAnim()
		{
			
		}
		
		protected override void OnStart()
		{
			
			SkeletonAnimation skeleton = GetSubject(0).GetComponentInChildren<SkeletonAnimation>();

			if (skeleton == null)
			{
				EndCommand();
				return;
			}
			
			// The Entity must sit on the same object as the SkeletonAnimation, not on the subject
			// root.
			skeletonEntity = skeleton.GetComponent<Entity>();
			if (skeletonEntity == null)
			{
				EndCommand();
				return;
			}
			animationId = GetParameter(1); 
			followAnimationId = GetParameter(2); //optional
			// Parameter 3 defaults to true when it is absent. Its value is passed to both
			// SetContinueBehaviour arguments.
			var waitComplete = GetParameterAsBool(3, true);
			SetContinueBehaviour(waitComplete, waitComplete);
			
			skeletonEntity.RegisterForEvents(OnSubjectEvent);
			DorvinoEventsHelper.ChangeAnimation(skeletonEntity, animationId);
		}

		public void OnSubjectEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			if (eventId != DorvinoEvents.AnimationEvent)
			{
				return;
			}
			
			var aeArgs = eventArgs as AnimationEventArgs;
			
			// Completions of other animations are ignored, so only the animation this command
			// started can end it.
			if ((aeArgs.AnimationEvent == "Complete") && (aeArgs.AnimationName == animationId))
			{
				if (!string.IsNullOrEmpty(followAnimationId))
				{
					DorvinoEventsHelper.ChangeAnimation(skeletonEntity, followAnimationId, true);	
				}
				
				EndCommand();	
			}
		}
		
		protected override void OnEnded()
		{
			// Unity's bool conversion is false for an entity that has been destroyed, so
			// unregistering is skipped in that case.
			if (skeletonEntity)
			{
				skeletonEntity.UnregisterFromEvents(OnSubjectEvent);
				skeletonEntity = null;
			}
			
		}
		
	}
}
