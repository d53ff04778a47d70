/*
 * Makes choice number parameter 1 on subject 0's RaltenexConversation, turns continue and skip on,
 * and stays active for 0.1 seconds of dialogue time before it stops.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.UI.menus;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Select Choice command.
	/// </summary>
	public class SequencerCommandRaltenexSelect : SequencerCommand
	{
		RaltenexConversation choiceActor;
		int choiceIndex = 0;
		float stopTime = 0f;

		public SequencerCommandRaltenexSelect()
		{
		}

		public void Start()
		{
			

			choiceActor = GetSubject(0).GetComponent<RaltenexConversation>();
			// A missing parameter gives index 0.
			choiceIndex = GetParameterAsInt(1);
			
			if (choiceActor == null)
			{
				DorvinoDebug.LogError("SequencerCommandRaltenexGetChoices: no valid actor found");
				Stop();
				return;
			}
			
			choiceActor.MakeChoice(choiceIndex);
			DorvinoDialogueUIDSU.ContinueOrSkipEnable(true, true);

			// The stop time is taken from DialogueTime, so it follows the Dialogue System's clock
			// and not Unity's frame time.
			stopTime = DialogueTime.time + 0.1f; 
			
		}

		public void Update()
		{
			// Update is checked each frame, so the stop happens on the first frame at or after the
			// deadline.
			if (DialogueTime.time >= stopTime)
			{
				Stop();
			}
		}
	}
}
