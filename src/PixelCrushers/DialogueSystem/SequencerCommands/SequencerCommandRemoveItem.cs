/*
 * Removes an amount of an item from subject 0 through the game actions, and logs when info logging
 * is on. The item comes from parameter 1 and the amount from parameter 2, which defaults to 1.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Removes item params from subject inventory.
	/// </summary>
	public class SequencerCommandRemoveItem : SequencerCommand
	{
		public SequencerCommandRemoveItem()
		{	}

		public void Start()
		{
			Transform subject = GetSubject(0);
			Entity receiver = subject.GetComponent<Entity>();
			var itemId = GetParameter(1);
			var amount = GetParameterAsInt(2,  1);

			// An amount of -1 means the whole stack, counted in the current player's inventory; if
			// the player holds 7, then 7 are removed.
			if (amount == -1)
			{
				amount = DorvinoGame.CurrentGame.Player.Inventory.GetItemCount(itemId);
			}
			// Without a Globals instance nothing is removed, but the log line and Stop still run.
			if (Globals.Instance)
			{
				Globals.Instance.GameActions.RemoveItem(receiver, itemId, amount);
			}
			
			if (DialogueDebug.logInfo)
			{
				DorvinoDebug.Log("Dorvino Dialogue: Remove item: " + itemId);
			}

			Stop();
		}
	}
}
