/*
 * Summoning move. At start it records the world positions of the entity's direct children named
 * "kid_pos". On each "Peak" event it spawns one random prefab from KidsPrefabs at each recorded
 * position. The positions are taken at move start, so they do not follow the entity if it moves
 * before Peak.
 */
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{

	public class CM_SummonKids : CombatMoveScript
	{
		public GameObject[] KidsPrefabs;
		private List<Vector2> kidsPositions;
		public override void OnCombatMoveStart()
		{
			base.OnCombatMoveStart();
			kidsPositions = new List<Vector2>();
			foreach (Transform child in sourceEntity.transform)
			{
				if (child.name == "kid_pos")
				{
					kidsPositions.Add(child.transform.position);
				}
			}
		}

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

			if (eventName == "Peak")
			{
				SummonKids();
			}
		}

		private void SummonKids()
		{
			// If the entity has a "buff_friendly(Clone)" object under its "buffs" child, every
			// spawned kid also gets the friendly buff.
			bool friendlyCondition = false;
			Buff FriendlyBuff = GetFriendlyBuff();

			if (sourceEntity.transform.Find("buffs/buff_friendly(Clone)") != null)
			{
				friendlyCondition = true;
			}


			foreach (Vector2 pos in kidsPositions)
			{
				GameObject kid = GetRandomKid().Spawn(pos);
				// Reparented to the entity's parent, so the kids are siblings of the summoner
				// rather than its children.
				kid.transform.SetParent(sourceEntity.transform.parent);
				if (friendlyCondition)
				{
					BuffHolder buffHolder = kid.GetComponent<BuffHolder>();
					buffHolder.AddBuff(FriendlyBuff, null, 5);
				}

			}
		}

		private Buff GetFriendlyBuff()
		{
			BuffsLibrary buffLibrary = Globals.Content.Buffs;
			return buffLibrary.GetById("buff_friendly");
		}

		private GameObject GetRandomKid()
		{
			// Random.Range with ints excludes the upper bound, giving any index from 0 to
			// Length-1. An empty array yields index 0, which is out of range.
			int LenArray = KidsPrefabs.Length;
			return KidsPrefabs[UnityEngine.Random.Range(0, LenArray)];
		}
	}
}
