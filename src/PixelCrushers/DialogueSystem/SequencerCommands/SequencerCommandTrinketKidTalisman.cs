/*
 * Gives the player the first talisman, among items tagged trinket_kid, that has no "bought_<id>"
 * flag on the trinket_kid quest. The talisman goes through the trade animation stack, starting
 * from the trinket kid's position. Start then sets that flag, so the next call moves on to the
 * following talisman. Once every talisman is flagged, GetNextTalisman returns null and nothing is
 * given.
 */
using dorvino.code.engine;
using dorvino.code.game.items;
using dorvino.code.game.utils;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Gifts the player the next talisman that has not been bought yet.
	/// </summary>
	public class SequencerCommandTrinketKidTalisman : SequencerCommand
	{
		Entity trinketKid;
		Entity player;
		const string QuestId = "trinket_kid";
		const string PhaseFlagId = "phase";
		const string PhaseEndValueId = "shop_closed";
		/// <summary>
		/// The flag id is this prefix followed by the item id.
		/// </summary>
		const string TalismanFlagPrefix = "bought_";
		const string ItemsTag = "trinket_kid";
		public SequencerCommandTrinketKidTalisman()
		{		
		}
		
		public void Start()
		{
			trinketKid = GetSubject(0).GetComponent<Entity>();
			player = GetSubject(1).GetComponent<Entity>();
			
			if (trinketKid == null || player == null)
			{
				DorvinoDebug.LogWarning("SequencerCommandVendorBuyItem: Invalid vendor and buyer");				
				Stop();
				return;
			}

			var talisman = GetNextTalisman();
			
			if (!string.IsNullOrEmpty(talisman))
			{
				// The gift is queued on the trade animation stack, and the persistent event that
				// follows starts that stack's animation.
				Globals.Instance.TradeAnimationsStackController.GiftItem(talisman, trinketKid.transform.position, trinketKid.Id, player.Id, false);
				Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StartTradeStackAnimation);
				var flagId = TalismanFlagPrefix + talisman;
				// Setting the flag here makes GetNextTalisman skip this item on later calls.
				DorvinoGame.CurrentGame.Narrative.SetQuestFlag(QuestId, flagId, "true");
			}

			Stop();
		}


		string GetNextTalisman()
		{
			var talismanItems = Globals.Content.Items.GetItemsWithTags(new TagList(ItemsTag));
			foreach (var talismanItem in talismanItems)
			{
				var flagId = TalismanFlagPrefix + talismanItem.Id;
				// Only the presence of the flag is checked; its stored value is not read.
				if (DorvinoGame.CurrentGame.Narrative.HasFlag(QuestId, flagId))
				{
					continue;
				}
				
				return talismanItem.Id;
			}

			return null;
		}
	}
}
