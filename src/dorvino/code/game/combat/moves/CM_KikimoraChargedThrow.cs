/*
 * Throws a volley of spears at the current target. The throw animation event starts a coroutine
 * that spawns NoOfSpears launch effects at the thrower, then spawns the same number of landing
 * spears at the target's predicted position, each with a longer delay before it strikes. Landing
 * spears receive the target's entity, the timing values and a layer mask built from the target's
 * layer.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
	internal class CM_KikimoraChargedThrow : CombatMoveScript
	{
		public GameObject SpearLaunchGO;
		public GameObject SpearGO;
		public int NoOfSpears = 5;
		public float TimeBetweenArrows = 0.3f;
		public string ThrowAnimation;
		public string ThrowEvent;
		public float AnticipationTime = 1f;
		public float SpearOffset = 0.3f;

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

			if (animationName == this.ThrowAnimation && eventName == this.ThrowEvent && state.CurrentTarget != null)
			{
				StartCoroutine(ShootSpears());
			}
		}

		private IEnumerator ShootSpears()
		{
			// Launch effects are spaced 0.02 seconds apart, independent of TimeBetweenArrows.
			for (int i = 0; i < NoOfSpears; i++)
			{
				var go = SpearLaunchGO.Spawn(sourceEntity.transform.position);

				// set random rotation
				go.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-10.0f, 10.0f));

				yield return new WaitForSeconds(0.02f);
			}

			LandSpears();
		}

		private void LandSpears()
		{
			for (int i = 0; i < this.NoOfSpears; i++)
			{
				// This is rechecked for each spear because the target can be lost while the
				// coroutine waits.
				if (state.CurrentTarget)
				{
					var pos = GetFuturePlayerPos();
					var go = SpearGO.Spawn(pos);

					var spear = go.GetComponent<KikimoraSpearBehaviour>();
					if (spear && state.CurrentTarget)
					{
						// Delays step by TimeBetweenArrows: with 5 spears and 0.3, they are 0,
						// 0.3, 0.6, 0.9 and 1.2 seconds.
						spear.Delay = (i * TimeBetweenArrows);
						spear.PlayerEntity = state.CurrentTarget.GetComponent<Entity>();
						spear.AnticipationTime = AnticipationTime;
						spear.SpearOffset = SpearOffset;
						// This mask has only the target's layer bit set; for example, layer 8
						// gives 256.
						spear.TargetLayer = 1 << state.CurrentTarget.gameObject.layer;
					}
				}
			}
		}

		private Vector2 GetFuturePlayerPos()
		{
			if (state.CurrentTarget == null)
			{
				return this.sourceEntity.transform.position;
			}

			var movementData = state.CurrentTarget.GetComponent<MovementData>();

			var targetDirection = new Vector3(movementData.Facing.x, movementData.Facing.y, state.CurrentTarget.position.z);
			// Leads the target along its facing by speed times AnticipationTime. Facing (1,0) at z
			// 0, with speed 4 and AnticipationTime 1, gives a point 4 units ahead; the Vector2
			// return drops z.
			var tempDistance = (targetDirection.normalized * movementData.DesiredSpeed.magnitude) * this.AnticipationTime;
			var futurePosition = state.CurrentTarget.position + tempDistance;

			return futurePosition;
		}
	}
}
