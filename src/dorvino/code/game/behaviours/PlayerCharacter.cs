/** @file PlayerCharacter.cs
 *  @brief Generic character behaviour.
 */
 
using dorvino.code.engine;
using dorvino.code.engine.systems;
using UnityEngine;
using UnityEngine.Rendering;
using Spine.Unity;
using dorvino.code.game.components;
using dorvino.code.game.combat;
using dorvino.code.game.utils;
using Rewired;

namespace dorvino.code.game.behaviours {
	
    class PlayerCharacter : DorvinoBehaviour {	
		private CharacterState state;
		private CharacterStats stats;
		[HideInInspector]
		public CombatEncounter CurrentCombatEncounter;
		/// <summary>
		/// Built in GetReferences as "PlayerCharacter_" + the previous value + "_" + EntityId. On
		/// the first call the field is null, which concatenates as empty, so entity 7 yields
		/// "PlayerCharacter__7". Every bus call in OnUpdate passes this string along with its
		/// callback.
		/// </summary>
		private string uniqueName;
		/// <summary>
		/// Set by a revive request and consumed by the next GameplayStart handler. reviveArgs
		/// travels with it, and both are cleared together after the revive.
		/// </summary>
		private bool shouldReviveOnGameplayStart = false;
		private DeathReviveEventArgs reviveArgs;
		/// <summary>
		/// These delegates are built once in GetReferences and reused every frame. Passing a method
		/// group directly would create a new delegate instance on each call.
		/// </summary>
		private DorvinoBusSystem.FrameEventCallback HandlePlayersReviveRequest_cb;
		private DorvinoBusSystem.FrameEventCallback HandleGameplayStart_cb;
		private DorvinoBusSystem.FrameEventCallback HandleXPGain_cb;
		private DorvinoBusSystem.FrameEventCallback ResetXP_cb;
		private DorvinoBusSystem.FrameEventCallback ResetBadLuck_cb;
		private DorvinoBusSystem.FrameEventCallback HandleBadLuckGain_cb;
		public override void GetReferences() {
			// Any revive request still pending when GetReferences runs again is dropped here.
			shouldReviveOnGameplayStart = false;
			uniqueName = "PlayerCharacter_" + uniqueName + "_"  + EntityId;
			base.GetReferences();
			state = GetComponent<CharacterState>();
			stats = GetComponent<CharacterStats>();
			HandlePlayersReviveRequest_cb = HandlePlayersReviveRequest;
			HandleGameplayStart_cb = HandleGameplayStart;
			HandleXPGain_cb = HandleXPGain;
			ResetXP_cb = ResetXP;
			ResetBadLuck_cb = ResetBadLuck;
			HandleBadLuckGain_cb = HandleBadLuckGain;
		}
		public override void OnUpdate() {
            base.OnUpdate();

			if (Globals.Instance) {
				var bus = Globals.Instance.Events;
				// The revive request is polled before GameplayStart. When both are pending in the
				// same frame, the flag is already set when HandleGameplayStart runs, so the revive
				// happens that frame. Nothing is polled while Globals.Instance is missing.
				bus.ProcessPersistentEvents (DorvinoEvents.RevivePlayersOnNextGameplayStart, uniqueName, HandlePlayersReviveRequest_cb);
				bus.ProcessPersistentEvents (DorvinoEvents.GameplayStart, uniqueName, HandleGameplayStart_cb);
				bus.ProcessPersistentEvents (DorvinoEvents.AwardXP, uniqueName, HandleXPGain_cb);
				bus.ProcessPersistentEvents (DorvinoEvents.ResetXP, uniqueName, ResetXP_cb);
				bus.ProcessPersistentEvents (DorvinoEvents.ResetBadLuck, uniqueName, ResetBadLuck_cb);
				bus.ProcessPersistentEvents (DorvinoEvents.AwardBadLuck, uniqueName, HandleBadLuckGain_cb);
			}
		}

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId)
            {
                case DorvinoEvents.CoinsChanged:
                    HandleCoinsChanged(eventArgs);
                    break;

                case DorvinoEvents.AnimationEvent:
                    HandleAnimationEvent(eventArgs);
                    break;

                case DorvinoEvents.BodyPartsChanged:
                    HandleBodyPartsChanged(eventArgs);
                    break;
            }
        }

        private void HandleAnimationEvent(DorvinoEventArgs eventArgs)
        {
            AnimationEventArgs eventData = eventArgs as AnimationEventArgs;

            // Only the completion of the "death" animation reports the death. It is posted as a
            // persistent event carrying this object's PlayerReference component.
            if (eventData.AnimationName == "death" && eventData.AnimationEvent == "Complete")
            {
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.PlayerDied, 
                    new PlayerRefEventArgs(){ Player = GetComponent<dorvino.code.game.gameplay.PlayerReference>() });
            }
        }

        void HandleXPGain(DorvinoEventArgs eventArgs) {
			QuantityEventArgs receivedArg = eventArgs as QuantityEventArgs;
			// Arguments of any other type are ignored and XP is left unchanged. HandleBadLuckGain
			// follows the same pattern.
			if (receivedArg == null) return;
			stats.AddXP (receivedArg.Amount);
		}

		void HandleBadLuckGain(DorvinoEventArgs eventArgs) {
			QuantityEventArgs receivedArg = eventArgs as QuantityEventArgs;
			if (receivedArg == null) return;
			// Bad luck gained through the bus always passes the fixed string "Undefined" as the
			// second argument.
			stats.IncreaseBadLuck (receivedArg.Amount, "Undefined");
		}

		void ResetXP(DorvinoEventArgs eventArgs) {
			stats.ClearXP ();
		}

		void ResetBadLuck(DorvinoEventArgs eventArgs) {
			stats.ClearBadLuck ();
			// The stats are cleared even without a current game. Blessings on the player's charms
			// for this entity are cleared only when a game exists.
			if (DorvinoGame.CurrentGame != null)
			{
				user_data.states.PlayerState playerState = DorvinoGame.CurrentGame.Player;
				playerState.Charms.ClearBlessings(entity);
			}
		}

		void HandleBodyPartsChanged(DorvinoEventArgs eventArgs)
		{
			BodyPartsChangedEventArgs bodyPartsChanged = eventArgs as BodyPartsChangedEventArgs;
			// The count before the change is kept so the notification shows the change actually
			// applied after clamping. Example: 3 parts and a delta of -5 give -2, which is clamped
			// to 0. SpendCurrency receives -5, but the notification shows -3.
			int currentBodyParts = DorvinoGame.CurrentGame.Player.NrOfBodyParts;
			int deltaBodyParts = bodyPartsChanged.BodyPartsDelta;
			DorvinoGame.CurrentGame.Player.NrOfBodyParts += deltaBodyParts;
			if (deltaBodyParts < 0)
			{
				// Only losses are reported to achievements, as the second argument.
				// HandleCoinsChanged passes coin losses as the first.
				DorvinoGame.CurrentGame.Achievements.SpendCurrency(0, deltaBodyParts);
			}
			if (DorvinoGame.CurrentGame.Player.NrOfBodyParts < 0)
			{
				DorvinoGame.CurrentGame.Player.NrOfBodyParts = 0;
			}

			int reticulatedDelta = DorvinoGame.CurrentGame.Player.NrOfBodyParts - currentBodyParts;
			if (reticulatedDelta != 0)
			{
				Globals.Instance.GameActions.ShowBodyPartsNotification(transform.position, reticulatedDelta);
			}
			// The UI shake event is posted on every call, even when the clamped change is zero.
			Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShakeCoinsUI);
		}

		private void HandleCoinsChanged(DorvinoEventArgs eventArgs)
		{
			CoinsChangedEventArgs coinsChanged = eventArgs as CoinsChangedEventArgs;
			// Same flow as body parts. Example: 10 coins and +4 with the personality perk give 14
			// coins and 4 XP. Starting from 10 coins, a delta of -15 gives SpendCurrency(-15, 0),
			// a clamp to 0 and a notification of -10.
			int initialCoins = DorvinoGame.CurrentGame.Player.NrOfCoins;
			int deltaCoins = coinsChanged.CoinsDelta;
			DorvinoGame.CurrentGame.Player.NrOfCoins += deltaCoins;
			if (deltaCoins < 0){
				DorvinoGame.CurrentGame.Achievements.SpendCurrency(deltaCoins, 0);
			} else if (DorvinoGame.CurrentGame.Player.Charms.HasPerk("personality_selfish_XP_when_receiving_gold")){
				stats.AddXP (deltaCoins);
			}
			if (DorvinoGame.CurrentGame.Player.NrOfCoins < 0)
			{
                DorvinoGame.CurrentGame.Player.NrOfCoins = 0;
			}

			int reticulatedDelta = DorvinoGame.CurrentGame.Player.NrOfCoins - initialCoins;
			if (reticulatedDelta != 0)
			{
				Globals.Instance.GameActions.ShowKopekNotification(transform.position, reticulatedDelta);
			}
			Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShakeCoinsUI);
		}

		void HandleGameplayStart(DorvinoEventArgs args) {
			if (shouldReviveOnGameplayStart) {
				// Revive receives null when the request's arguments were not DeathReviveEventArgs.
				// Clearing the flag afterwards limits each request to a single revive.
				state.Revive (reviveArgs); 
				shouldReviveOnGameplayStart = false;
				reviveArgs = null;
			}
		}

		/// <summary>
		/// A later request before gameplay starts replaces the stored arguments, so only the last
		/// one is used.
		/// </summary>
		void HandlePlayersReviveRequest(DorvinoEventArgs args) {
			shouldReviveOnGameplayStart = true;
			reviveArgs = args as DeathReviveEventArgs;
		}
		
	}

}
