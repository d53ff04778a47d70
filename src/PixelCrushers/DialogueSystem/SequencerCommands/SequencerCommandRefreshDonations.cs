/*
 * Publishes the priest's donation amounts to Lua and shows which ones the player can afford, then
 * refreshes the responses. For each index i it sets donation_i_value and donation_i_enabled.
 */
using UnityEngine;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.utils;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Sets up donation variables on conversation opening. priest speaker used to get MAX_DONATIONS 
	/// </summary>
	public class SequencerCommandRefreshDonations : SequencerCommand
	{
		public SequencerCommandRefreshDonations()
		{	}

		public void Start()
		{
			var priest = GetSubject(0).GetComponent<Priest>();
			var donations = priest != null ? priest.Donations : null;
			if (priest == null)
			{
				Debug.LogWarning("SequenceCommandRefreshDonations: Invalid priest");
				Stop();
				return;
			}
			
			for (int i = 0; i < donations.Length; i++)
			{
				DialogueLua.SetVariable(string.Format("donation_{0}_value", i),donations[i]);
				// For example, with 50 coins and donations {10, 100}, donation_0_enabled is true
				// and donation_1_enabled is false.
				DialogueLua.SetVariable(string.Format("donation_{0}_enabled", i), DorvinoGame.CurrentGame.Player.NrOfCoins >= donations[i]);
			}
			
			// Responses are refreshed so that conditions on donation_i_enabled pick up the new
			// values.
			DialogueManager.UpdateResponses();
			Stop();
		}

	}
}
