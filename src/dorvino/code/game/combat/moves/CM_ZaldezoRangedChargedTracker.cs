/*
 * Timing starts at the ranged_loop Start event, pauses rather than resets while melee is up, and
 * advances in the source entity's game time. Once it reaches the threshold, the swap request is
 * posted with ForceCancelCurrentMove set.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.user_data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
	/// <summary>
	/// Holds the melee button through the ranged loop; once it has been held for TimeUntilCharge
	/// seconds, this move is swapped for ZaldezoRangedCharged.
	/// </summary>
	internal class CM_ZaldezoRangedChargedTracker : CombatMoveScript
	{
		public float TimeUntilCharge;
		private float elapsedTime;
		private uint buttonId;
		private InputData inputData;

		public override void OnCombatMoveStart()
		{
			base.OnCombatMoveStart();
			// -1 means timing has not started; OnUpdate ignores input until the ranged_loop Start
			// event sets it to 0.
			elapsedTime = -1;
			inputData = sourceEntity.GetComponent<InputData>();
			buttonId = inputData.LastButtonPressedId;
		}

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);


			if (animationName == "ranged_loop" && eventName == "Start")
			{
				elapsedTime = 0;
			}
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			var input = inputData.MeleeIsPressed;
			// Time is counted only while melee is held and no other button has been pressed since
			// the move began.
			if (elapsedTime >= 0 && input && (!input || inputData.LastButtonPressedId == buttonId))
			{
				// This check runs before the current frame's time is added: with TimeUntilCharge 1
				// and 0.25-second frames, the request is posted on the fifth counted update.
				if (elapsedTime >= TimeUntilCharge)
				{
					StartChargedRanged();
				}

				elapsedTime += DorvinoTime.GetElapsedGameTime(sourceEntity);
			}
		}

		private void StartChargedRanged()
		{
			var moveEvtData = new ZaldezoCombatMoveChangingEventArgs()
			{
				CombatMoveAction = "Melee",
				CombatMoveName = "ZaldezoRangedCharged",
				ForceCancelCurrentMove = true,
			};

			sourceEntity.PostSelfEvent(DorvinoEvents.CombatMoveRequested, moveEvtData);
		}
	}
}
