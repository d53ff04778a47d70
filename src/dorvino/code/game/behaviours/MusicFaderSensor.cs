/*
 * Sets the shared DorvinoAudioManager.IsThoughtOpen flag to true when a collider tagged
 * TargetColliderTag enters this trigger, and to false when it leaves.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.audio;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
	public class MusicFaderSensor : DorvinoBehaviour
	{
		public Entity TargetEntity;
		public string TargetColliderTag = "Player";

		private void OnTriggerEnter2D(Collider2D collision)
		{
			if (collision.tag != TargetColliderTag) return;

			DorvinoAudioManager.IsThoughtOpen = true;
		}

		private void OnTriggerExit2D(Collider2D collision)
		{
			if (collision.tag != TargetColliderTag) return;

			DorvinoAudioManager.IsThoughtOpen = false;
		}
	}
}
