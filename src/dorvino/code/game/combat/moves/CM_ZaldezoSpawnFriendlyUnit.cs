/*
 * Summons a friendly unit on the configured animation event. First, every entity tagged "friend"
 * on the Player layer within OtherFriendSearchRadius is force-killed. Then a random prefab from
 * Friends is spawned within 2 units of the caster, with an optional puff effect, a KillAfterTime
 * duration and a FriendlyBuff that names the caster as leader.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.buffs.passives;
using dorvino.code.game.combat.datatypes;
using static dorvino.code.game.Strings;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
	internal class CM_ZaldezoSpawnFriendlyUnit : CombatMoveScript
	{
		private const float OtherFriendSearchRadius = 20;
		[DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
		public string AnimationEvent;
		public GameObject VFXPuff;
		public GameObject[] Friends;
		public Buff FriendlyBuff;
		public float Lifetime;

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

			if (eventName != AnimationEvent)
			{
				return;
			}

			if (Friends.Length == 0)
			{
				DorvinoDebug.Log("You have no friends.");
			}

			SpawnFriend();
		}

		private void SpawnFriend()
		{
			int hitCount;

			// Searches with the Player layer mask rather than an enemy mask, and kills every hit
			// tagged friend within 20 units.
			var hits = DorvinoPhysics.GetAllEnemies(sourceEntity.transform, OtherFriendSearchRadius, 1 << LayerMask.NameToLayer("Player"), out hitCount);
			for (int i = 0; i < hitCount; i++)
			{
				var target = hits[i];
				var targetStats = target.GetComponent<CharacterStats>();

				if (targetStats && targetStats.Entity.HasTag("friend"))
				{
					targetStats.ForceKillEnemy();
				}
			}

			// Picks a random point inside a circle of radius 2 around the caster.
			var spawnLoc = Random.insideUnitCircle * 2f;
			spawnLoc += (Vector2)sourceEntity.transform.position;

			// The int overload excludes its maximum, so every index from 0 to Length - 1 can be
			// picked.
			var index = Random.Range(0, Friends.Length);
			var friendToSummon = Friends[index];

			var friendInstance = friendToSummon.Spawn(spawnLoc);

			if (VFXPuff)
			{
				var puff = VFXPuff.Spawn(spawnLoc);
				puff.transform.localScale = new Vector3(0.5f, 0.5f, 1);
			}

			// A Lifetime of 0 or less leaves the prefab's own KillAfterTime duration in place.
			if (Lifetime > 0)
			{
				var slimeKillAfterTime = friendInstance.GetComponent<KillAfterTime>();
				if (slimeKillAfterTime)
				{
					slimeKillAfterTime.Duration = Lifetime;
				}
			}

			if (FriendlyBuff)
			{
				var holder = friendInstance.GetComponent<BuffHolder>();
				holder.AddAndCustomizeBuff(FriendlyBuff, delegate (Buff buff)
				{
					var friendly = buff.GetComponent<FriendlyBuff>();
					friendly.Leader = sourceEntity;
					// The buff's lifetime is set to Lifetime even when that value is 0 or less.
					buff.Lifetime = Lifetime;
				});
			}
		}
	}
}
