/*
 * Spawns damagers when the configured animation event fires. It spawns one damager with default
 * settings when the SimultaneousSpawnedHammers stat is 1 or the entity has no stats. Otherwise it
 * spawns a fan of that many damagers, each with its own direction, spaced AngleBetweenShots apart
 * around the aim.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects;
using static dorvino.code.game.Strings;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
	internal class CM_ZaldezoSpawnDamagerOnEvent : CombatMoveScript
	{
		[DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
		public string AnimationEvent;
		public float AngleBetweenShots = 10;

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			if (eventName == AnimationEvent)
			{
				var stats = sourceEntity.GetComponent<CharacterStats>();
				// The stat is truncated to an int; a value of zero or less leaves the loop below
				// with nothing to spawn.
				var numObjects = stats != null ? (int)stats[Stat.SimultaneousSpawnedHammers] : 1;

				if (numObjects == 1)
				{
					entity.PostSelfEvent(DorvinoEvents.SpawnDamager);
					return;
				}

				Vector2 shootDirection;
				var move = GetComponent<CombatMove>();
				// Aims at the target's predicted position, or along the source's facing when there
				// is no target.
				if (move.State.CurrentTarget != null)
				{
					shootDirection = GetTargetFuturePosition() - sourceEntity.transform.position;
				}
				else
				{
					var sourceMovement = sourceEntity.GetComponent<MovementData>();
					shootDirection = sourceMovement.Facing;
				}

				// starting rotate point
				var angle = -(numObjects * AngleBetweenShots / 2.0f);
				shootDirection = shootDirection.Rotate(angle);
				for (int i = 0; i < numObjects; i++)
				{
					var ve = new SpawnDamagerEventArgs() { AttackDirection = shootDirection };
					entity.PostSelfEvent(DorvinoEvents.SpawnDamager, ve);

					shootDirection = shootDirection.Rotate(AngleBetweenShots);
				}
			}
		}

		private Vector3 GetTargetFuturePosition()
		{
			var move = GetComponent<CombatMove>();
			var targetMovementData = move.State.CurrentTarget.GetComponent<MovementData>();

			var targetDirection = new Vector3(targetMovementData.Facing.x, targetMovementData.Facing.y, 0);
			// Speed is clamped to between 1 and 4, so even a standing target is led along its
			// facing by AnticipationTime.
			var targetSpeed = Mathf.Clamp(targetMovementData.DesiredSpeed.magnitude, 1, 4);

			var tempDistance = (targetDirection.normalized * targetSpeed) * move.Settings.AnticipationTime;
			var futurePosition = move.State.CurrentTarget.position + tempDistance;

			return futurePosition;
		}
	}
}
