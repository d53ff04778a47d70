/*
 * Ends the active narrative chapter when a Player-tagged collider enters this trigger while the
 * inventory holds itemId.
 */
using UnityEngine;
using dorvino.code.game.utils;

public class QuestExitItemChecker : MonoBehaviour
{
	public string itemId;

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.tag != "Player")
			return;

		if (DorvinoGame.CurrentGame.Player.Inventory.HasItem(itemId, 1))
		{
			DorvinoGame.CurrentGame.Narrative.ActiveChapterEnd();
		}
	}
}
