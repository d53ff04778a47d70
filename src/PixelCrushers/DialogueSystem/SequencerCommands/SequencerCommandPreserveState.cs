using UnityEngine;
using dorvino.code.game.behaviours.dialogue;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Sets the DialogueEncounter on the parent of the dialogue actor to preserve its state so the conversation
	/// will start from the state we left it in when entering the next conversation node.
	/// </summary>
	public class SequencerCommandPreserveState : SequencerCommand
	{
		public SequencerCommandPreserveState()
		{
		}

		/// <summary>
		/// Looks for the encounter among the subject's siblings and below, through its parent; the
		/// subject needs a parent and the encounter must exist.
		/// </summary>
		public void Start()
		{
			Transform subject = GetSubject(0);
			DialogueEncounter encounter = subject.parent.GetComponentInChildren<DialogueEncounter>();
			encounter.PreserveConversationState = true;	
			Stop();
		}
	}
}
