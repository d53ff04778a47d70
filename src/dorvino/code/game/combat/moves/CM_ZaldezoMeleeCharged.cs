/*
 * Runs a hold-to-charge melee. When the start animation completes, it switches to a looping charge
 * animation, spawns a looping effect and starts a charge sound. Each update checks the melee
 * button. Once it is released, or a different button becomes the last one pressed, the end
 * animation plays and the effect and sound are torn down. The swing sound plays when the end
 * animation starts, and cancelling cleans up the same effect and sound.
 */
using FMODUnity;
using UnityEngine;
using dorvino.code.engine.audio;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
	internal class CM_ZaldezoMeleeCharged : CombatMoveScript
	{
		public GameObject		VFXLoopPrefab;

		[EventRef]
		public string			ChargeSoundID = string.Empty;
		[EventRef]
		public string			SwingSoundID = string.Empty;

		private GameObject		vfxLoop;
		private AudioEventInstance	ChargeLoopFMODEvent;


		private InputData inputData;
		/// <summary>
		/// Button that started the move; comparing against it later tells whether something else
		/// was pressed since.
		/// </summary>
		private uint buttonId;
		private bool isInLoop = false;


		public override void OnCombatMoveStart()
		{
			base.OnCombatMoveStart();
			inputData = sourceEntity.GetComponent<InputData>();
			buttonId = inputData.LastButtonPressedId;
			isInLoop = false;
		}

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

			if( animationName == "melee_charged_start" && eventName == "Complete")
			{
				ChangeEntityAnimation("melee_charged_loop", true);
				vfxLoop = VFXLoopPrefab.Spawn(sourceEntity.transform.position);
				isInLoop = true;

				ChargeLoopFMODEvent = DorvinoAudioHelper.TryPlaySoundWithID(ChargeSoundID, sourceEntity.gameObject);
			}
			else if( animationName == "melee_charged_end" && eventName == "Start")
			{
				DorvinoAudioHelper.TryPlaySoundWithID(SwingSoundID, sourceEntity.gameObject);
			}
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			TryEndLoop();

			if( vfxLoop )
			{
				// Copies the entity's scale each frame, sign of each axis included, so the effect
				// matches it.
				vfxLoop.transform.localScale = sourceEntity.transform.localScale;
			}
		}

		public override void OnCanceled()
		{
			base.OnCanceled();
			CancelLoopSFX();

			if(vfxLoop)
			{
				vfxLoop.Recycle();
				vfxLoop = null;
			}
		}

		private void TryEndLoop()
		{
			if( !isInLoop )
			{
				return;
			}

			bool isPressed = inputData.MeleeIsPressed;
			if( !isPressed || ( isPressed && inputData.LastButtonPressedId != buttonId ) )
			{
				EndLoop();
			}
		}

		private void EndLoop()
		{
			isInLoop = false;
			if( vfxLoop )
			{
				vfxLoop.Recycle();
				vfxLoop = null;
			}

			ChangeEntityAnimation( "melee_charged_end", false );

			CancelLoopSFX();

		}

		private void CancelLoopSFX()
		{
			// The validity check makes this a no-op when no sound is held; clearing the handle
			// makes a second call skip the block.
			if(ChargeLoopFMODEvent.isValid())
			{
				ChargeLoopFMODEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
				ChargeLoopFMODEvent.release();
				ChargeLoopFMODEvent.clearHandle();
			}
		}
	}
}
