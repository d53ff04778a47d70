/*
 * Changes subject 0's reputation with the faction in parameter 1 by the amount in parameter 2,
 * which defaults to 1. Nothing changes if no Globals instance exists.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Modifies the target's reputation.
	/// </summary>
	public class SequencerCommandReputation : SequencerCommand
	{
		public SequencerCommandReputation()
		{	}

		public void Start()
		{
			Transform target = GetSubject(0);
			var faction = GetParameter(1);
			var amount = GetParameterAsInt(2,  1);

			var entity = target.GetComponent<Entity>();
			if (Globals.Instance)
			{
				Globals.Instance.GameActions.ChangeReputation(entity, faction, amount);
			}

			Stop();
		}
	}
}
