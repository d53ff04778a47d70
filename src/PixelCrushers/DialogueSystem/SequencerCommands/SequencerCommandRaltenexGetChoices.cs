/*
 * Asks subject 0's RaltenexConversation to work out its visible choices, refreshes the dialogue
 * responses, turns continue and skip on, and stops at once.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.UI.menus;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Get the choices from the subject actor.
	/// </summary>
	public class SequencerCommandRaltenexGetChoices : SequencerCommand
	{
		RaltenexConversation choiceActor;
		
		public SequencerCommandRaltenexGetChoices()
		{
		}
		
		public void Start()
		{
			choiceActor = GetSubject(0).GetComponent<RaltenexConversation>();
			if (choiceActor == null)
			{
				DorvinoDebug.LogWarning("SequencerCommandRaltenexGetChoices: no valid actor found");
				Stop();
				return;
			}
			
			// This must run before UpdateResponses so that the responses are evaluated against the
			// variables it has just set.
			choiceActor.UpdateVisibleChoices();//sets up the variables
			DialogueManager.UpdateResponses();
			DorvinoDialogueUIDSU.ContinueOrSkipEnable(true, true);
			Stop();
		}
	}
}
