/*
 * Lets a scythe attack branch into the whirlwind move. When the animation event named by
 * TrackedAnimationEvent fires while the secondary button is still held, it posts a request that
 * cancels the current move and starts ZaldezoSecondaryScytheWhirlwind.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using static dorvino.code.game.Strings;
using dorvino.code.game.utils;

public class CM_ZaldezoScytheTracked : CombatMoveScript
{
	[DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
	public string TrackedAnimationEvent;
	private uint buttonId;
	private InputData inputData;
	private float elapsedTime;


	public override void OnCombatMoveStart()
	{
		base.OnCombatMoveStart();

		inputData = sourceEntity.GetComponent<InputData>();
		// Records the button that started this move; any later press of another button changes
		// LastButtonPressedId and blocks the branch.
		buttonId = inputData.LastButtonPressedId;
	}

	public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
	{
		base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

		if (eventName != TrackedAnimationEvent)
		{
			return;
		}

		if (inputData.SecondaryIsPressed && buttonId == inputData.LastButtonPressedId)
		{
			// CurrentMoveWeapon carries this move's weapon into the whirlwind request.
			var moveEvtData = new ZaldezoCombatMoveChangingEventArgs()
			{
				CombatMoveAction = "SecondaryAttack",
				CombatMoveName = "ZaldezoSecondaryScytheWhirlwind",
				ForceCancelCurrentMove = true,
				CurrentMoveWeapon = instanceData.weapon
			};

			sourceEntity.PostSelfEvent(DorvinoEvents.CombatMoveRequested, moveEvtData);
		}
	}
}
