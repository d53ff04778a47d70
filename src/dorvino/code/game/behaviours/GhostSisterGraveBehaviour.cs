/*
 * Handles digging up a grave. If the quest flag does not yet hold the condition value, the dig
 * drops the rich loot, marks the player selfish and sets the flag. Once the flag matches, digs
 * give the poor loot.
 */
using UnityEngine;
using dorvino.code.game.utils;
using dorvino.code.game.behaviours;
using dorvino.code.engine;

namespace dorvino.code.game.behaviours
{
	internal class GhostSisterGraveBehaviour : DorvinoBehaviour
	{
		public GameObject VFXPuff;

		public string ConditionQuestId = null;
		public string ConditionFlagId = null;
		public string ConditionValueId = null;

		public LootDropConfig BeefyLoot; 
		public LootDropConfig LameLoot;

		protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			base.OnSelfEvent(eventId, eventArgs);

			switch (eventId)
			{
				case DorvinoEvents.TresureDigged:
					TresureDiggedHandler(eventArgs);
					break;
			}
		}

		void TresureDiggedHandler(DorvinoEventArgs eventArgs)
		{
			DorvinoGame.CurrentGame.Achievements.AwardAchievement("achievement.tool_shovel");

			VFXPuff.Spawn(transform.position);
			// Turning the collider off keeps this grave from being dug again.
			GetComponent<CircleCollider2D>().enabled = false;

			string flagValue = DorvinoGame.CurrentGame.Narrative.GetQuestFlag(ConditionQuestId, ConditionFlagId);

			// For example, while the flag is still unset the values differ, so the rich loot drops
			// and the flag is then set to match.
			if (flagValue == ConditionValueId)
			{
				LameLoot.DropItems(transform.position);      
			}
			else
			{
				BeefyLoot.DropItems(transform.position);
				if (Globals.Instance)
				{
					Globals.Instance.GameActions.ChangeReputation(
						Globals.Instance.CurentGameState.GetPlayer(0).Entity, "selfish", 1);
				}

				DorvinoGame.CurrentGame.Narrative.SetQuestFlag(ConditionQuestId, ConditionFlagId, ConditionValueId);
			}

		}
	}
}
