/*
 * Calls Trigger on the first ITriggeredActor found on subject 0, or failing that among its
 * children, and passes the remaining raw parameters. If no such actor is found, the command only
 * stops.
 */
using System.Linq;
using dorvino.code.game.behaviours.dialogue.actors;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Parameters: triggerId, possibleParam
	/// </summary>
	public class SequencerCommandTriggerActor : SequencerCommand
	{
		public SequencerCommandTriggerActor()
		{
		}

		public void Start()
		{
			var subject = GetSubject(0);
			var triggerableActor = subject.GetComponent(typeof(ITriggeredActor)) as ITriggeredActor;
			// The raw parameter string is split on commas and its first entry, the subject, is
			// dropped: "npc,open,3" gives {"open","3"}. The entries are not trimmed.
			var parameters = GetParameters().Split(',').Skip(1).ToArray();
			if (triggerableActor == null)
			{
				triggerableActor = subject.GetComponentInChildren(typeof(ITriggeredActor)) as ITriggeredActor;
			}
			if (triggerableActor != null)
			{
				triggerableActor.Trigger(parameters);
			}
			Stop();
		}
	}
}
