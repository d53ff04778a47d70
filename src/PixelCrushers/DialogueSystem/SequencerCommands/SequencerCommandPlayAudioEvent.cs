/*
 * Plays an audio event on the speaker and keeps the sequence waiting until the sound stops.
 * TryPlaySoundEvent starts the sound and ends the command at once if no valid instance comes back.
 * OnUpdate polls the instance each frame and ends when it has stopped. OnEnded stops a sound that
 * is still valid with a fade-out, so a command ended early does not leave audio playing.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using dorvino.code.engine.audio;
using dorvino.code.engine.UI.menus;
using dorvino.code.game.utils;

namespace  PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Sequences playing an audio event and waiting until it's finished and has all pauses set and skip enabled.
	/// Params:
	/// 1) AudioEventPath.
	/// </summary>
	public class SequencerCommandPlayAudioEvent : SequencerCommandDorvinoBase
	{
		AudioEventInstance currentAudioEvent;

		public SequencerCommandPlayAudioEvent()
		{
		}

		protected override void OnStart()
		{
			var eventId = GetParameter(0, null);
			TryPlaySoundEvent(eventId);
		}


		protected void TryPlaySoundEvent(string eventId)
		{
			var subject = GetSubject("speaker");
			currentAudioEvent = DorvinoAudioHelper.TryPlaySoundWithID(eventId, subject);
			SetContinueBehaviour(false, false, false);
			// An invalid instance, such as one from an unknown event id, ends the command right
			// away, so the sequence never waits on silence.
			if (currentAudioEvent.isValid())
			{
				SetContinueBehaviour(false, true);
			}
			else
			{
				EndCommand();
			}
		}
		
		protected override void OnUpdate()
		{
			if (currentAudioEvent.isStopped())
			{
				// The command ends in a different way when the dialogue UI has continue disabled.
				if (DorvinoDialogueUIDSU.IsContinueDisabled())
				{
					EndCommand(false);
				}
				else
				{
					EndCommand();
				}
			}
		}

		protected override void OnEnded()
		{
			if (currentAudioEvent.isValid())
			{
				currentAudioEvent.stop(STOP_MODE.ALLOWFADEOUT);
			}
		}

	}
}
