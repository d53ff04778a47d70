/*
 * Watches a melee move for one configured animation event. If the melee button that started the
 * move is still held at that moment, it asks the entity to switch into the configured charged
 * move, force-cancelling the current one and passing along its weapon.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;

namespace dorvino.code.game.combat.moves
{
	internal class CM_ZaldezoMeleeChargedTracker : CombatMoveScript
	{
		[Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
		public string          TrackedAnimationEvent;
		[Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
		public string          ChargedCombatMove;

		private InputData inputData;
		private uint buttonId;

		public override void OnCombatMoveStart()
		{
			base.OnCombatMoveStart();
			inputData = sourceEntity.GetComponent<InputData>();
			buttonId = inputData.LastButtonPressedId;
		}

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent( animationName, eventName, floatParam, intParam, stringParam );

			if( eventName != TrackedAnimationEvent )
				return;

			bool isPressed = inputData.MeleeIsPressed;
			// A held button whose last press id differs means another button was pressed after
			// this move began, which does not count as holding.
			if( isPressed && buttonId == inputData.LastButtonPressedId )
			{
				sourceEntity.PostSelfEvent( DorvinoEvents.CombatMoveRequested,
											new ZaldezoCombatMoveChangingEventArgs()
											{
												CombatMoveAction = "Melee",
												CombatMoveName = ChargedCombatMove,
												ForceCancelCurrentMove = true,
												CurrentMoveWeapon = instanceData.weapon
											});
			}
		}
	}
}
