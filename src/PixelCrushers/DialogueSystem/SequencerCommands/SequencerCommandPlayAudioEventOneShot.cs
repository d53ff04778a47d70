using UnityEngine;
using dorvino.code.game.utils;

namespace  PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Plays an audio event on the speaker without waiting for it to finish.
	/// Params:
	/// 1) AudioEventPath.
	/// </summary>
	public class SequencerCommandPlayAudioEventOneShot : SequencerCommand
	{
		public SequencerCommandPlayAudioEventOneShot()
		{
		}

		/// <summary>
		/// Fire and forget: the command stops right after starting the sound and nothing tracks the sound
		/// afterwards.
		/// </summary>
		protected void Start()
		{
			var eventId = GetParameter(0, null);
			TryPlaySoundEvent(eventId);
			Stop();
		}

		protected void TryPlaySoundEvent(string eventId)
		{
			var subject = GetSubject("speaker");
			// An empty or unknown id is passed to the helper unchecked.
			DorvinoAudioHelper.TryPlaySoundWithID(eventId, subject);
		}

	}
}
