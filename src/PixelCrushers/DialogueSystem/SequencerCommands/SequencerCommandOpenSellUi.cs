/*
 * Opens the trade screen between two subjects and keeps the dialogue sequence waiting until the
 * exchange finishes. OnStart posts a persistent GiftProcessStarted event that carries the source's
 * PlayerReference and the receiver's id. The command then ends in one of two ways: the receiver
 * reports ItemReceived while the trade animation stack is empty, or OnUpdate finds a
 * GiftProcessCanceled event that the user caused. OnEnded removes the receiver handler, so the
 * entity keeps no reference to a finished command.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.gameplay;
using dorvino.code.game.UI;
using dorvino.code.game.utils;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	public class SequencerCommandOpenSellUi : SequencerCommandDorvinoBase
	{
		Entity source;
		Entity receiver;
		string tab = null;
		TradeScreenType currentTradeMode;

		public SequencerCommandOpenSellUi()
		{				
		}
		
		protected override void OnStart()
		{
			SetContinueBehaviour(true, true);
			// Subject 0 is the player side that gives items, and subject 1 is the entity that
			// receives them.
			source = GetSubject(0).GetComponent<Entity>();
			receiver = GetSubject(1).GetComponent<Entity>();
			if (source == null || receiver == null)
			{
				DorvinoDebug.LogWarning("SequencerCommandOpenInventory: Invalid source and receiver");
				EndCommand();
				return;
			}

			// The handler is registered before the gift process is posted, so any ItemReceived
			// raised after the trade starts reaches OnReceiverEvent.
			receiver.RegisterForEvents(OnReceiverEvent);
			
			Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.GiftProcessStarted, new GiftProcessStartedEventArgs
			{
				Player = source.GetComponent<PlayerReference>(),
				RecipientId = receiver.Id,
				CloseOnGift = true,
				ScreenType = TradeScreenType.InventoryScreenTypeTrade
			});
		}
		
		void OnReceiverEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			if (eventId == DorvinoEvents.ItemReceived)
			{
				// While animations are still queued, the command keeps waiting and checks again on
				// the next ItemReceived.
				if (Globals.Instance && Globals.Instance.TradeAnimationsStackController.ItemsInStack() == 0)
				{
					EndCommand();
				}
			}

		}
		
		void OnGiftProcessCanceled(DorvinoEventArgs eventArgs)
		{
			var closeArgs = eventArgs as GiftProcessClosedEventArgs;
			// A close that the user did not cause leaves the command running.
			if (closeArgs.CanceledByUser)
			{
				EndCommand(); //no need to reset - end of interaction
			}
		}

		protected override void OnUpdate()
		{
			if (Globals.Instance)
			{
				// Persistent events are polled each frame under this command's name, not delivered
				// through a callback.
				Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.GiftProcessCanceled, "SequencerCommandOpenSellUi", OnGiftProcessCanceled);
			}
		}
		
		protected override void OnEnded()
		{
			if (receiver != null)
			{
				receiver.UnregisterFromEvents(OnReceiverEvent);
				receiver = null;
			}
		}
	}
	
}
