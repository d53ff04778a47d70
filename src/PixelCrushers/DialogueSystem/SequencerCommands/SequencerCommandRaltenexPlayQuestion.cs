/*
 * Plays the voice audio for the question of subject 0's current Raltenex choice set on the
 * speaker. The question id is mapped to a dialogue audio event id before it is played.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.UI.menus;
using dorvino.code.game.utils;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Parameters:
	/// 1) Question Id. 
	/// </summary>
	public class SequencerCommandRaltenexPlayQuestion : SequencerCommand
	{
		public SequencerCommandRaltenexPlayQuestion()
		{
		}

		protected void Start()
		{
		
			var actor = GetSubject(0).GetComponent<RaltenexConversation>();
			if (actor == null)
			{
				Stop();
				return;
			}

			var choiceSet = actor.GetChoiceSet();
			var questionId = choiceSet.QuestionId;
			var subject = GetSubject("speaker");
			var eventId = DorvinoAudioHelper.GetDialogueEventId(questionId);
			DorvinoAudioHelper.TryPlaySoundWithID(eventId, subject);
		}
	}
}
