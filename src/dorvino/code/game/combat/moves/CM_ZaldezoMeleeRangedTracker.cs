/*
 * When a melee move reaches its RecoveryStart event while the melee button that started it is
 * still held, requests a switch to the ZaldezoRanged move under the Melee action, without setting
 * ForceCancelCurrentMove.
 */
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;

namespace dorvino.code.game.combat.moves
{
	internal class CM_ZaldezoMeleeRangedTracker : CombatMoveScript
	{
		private InputData inputData;
		private uint buttonId;

		public override void OnCombatMoveStart()
		{
			base.OnCombatMoveStart();
			inputData = sourceEntity.GetComponent<InputData>();
			// The id is captured at start so a later press of another button is not mistaken for
			// holding.
			buttonId = inputData.LastButtonPressedId;
		}

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

			if(eventName == "RecoveryStart")
			{
				bool isPressed = inputData.MeleeIsPressed;
				if( isPressed && buttonId == inputData.LastButtonPressedId )
					sourceEntity.PostSelfEvent(
							DorvinoEvents.CombatMoveRequested,
							new ZaldezoCombatMoveChangingEventArgs()
							{
								CombatMoveAction = "Melee",
								CombatMoveName = "ZaldezoRanged",
							});
			}
		}
	}
}
