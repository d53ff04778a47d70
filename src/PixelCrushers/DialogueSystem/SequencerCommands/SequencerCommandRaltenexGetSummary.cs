/*
 * Writes the descriptions of the top personality events into the Lua variables personality_event_0
 * to personality_event_2 and then stops.
 */
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// RaltenexSummary Choice
	/// </summary>
	public class SequencerCommandRaltenexGetSummary : SequencerCommand
	{
		public SequencerCommandRaltenexGetSummary()
		{
		}

		public void Start()
		{
			// All three slots are cleared first; with only two events returned,
			// personality_event_2 stays nil and does not keep an older value.
			for (int i = 0; i < 3; i++)
			{
				DialogueLua.SetVariable($"personality_event_{i}", null);
			}

			var top3Events = DorvinoGame.CurrentGame.PersonalityTracker.GetTop3Events();

			for (int i = 0; i < top3Events.Count; i++)
			{
				var top3Event = top3Events[i];
				DialogueLua.SetVariable($"personality_event_{i}", top3Event.EventDescription);
			}

			Stop();
		}
	}
}
