/*
 * Lets a dialogue line put an item on a pedestal or take it off, then refreshes the dialogue
 * responses. The action comes from parameter 2, and the item to place comes from parameter 3. The
 * command finishes within Start.
 */
using PixelCrushers.DialogueSystem.SequencerCommands;
using dorvino.code.engine;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.utils;
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	public class SequencerCommandPedestalInteract : SequencerCommand
	{
		Entity player;
		string option;
		Pedestal pedestal;

		const string OptionPlace = "place";
		const string OptionTake = "take";
		
		public SequencerCommandPedestalInteract()
		{			
		}
		
		public void Start()
		{
			pedestal = GetSubject(0).GetComponent<Pedestal>();
			player = GetSubject(1).GetComponent<Entity>();
			if (pedestal == null || player == null)
			{
				DorvinoDebug.LogWarning("SequencerCommandPedestalGetInfo: Invalid pedestal/player");				
				this.Stop();
				return;
			}
			
			var pedestalItem = pedestal.GetItemId();
			
			option = GetParameter(2, null);
			// A missing or unknown option changes nothing, but responses are still refreshed and
			// the command still stops.
			switch (option)
			{
				case OptionTake:
					pedestal.TakeItem(player);
					break;
				case OptionPlace:
					var itemToPlace = GetParameter(3);
					// When no item parameter is given, placing is skipped.
					if (itemToPlace != null)
					{
						pedestal.PlaceItem(player, itemToPlace);
					}
					break;
			}
			
			// Responses are re-evaluated so that any conditions which depend on the pedestal see
			// the new state.
			DialogueManager.UpdateResponses();
			this.Stop();
		}
		
	}
}
