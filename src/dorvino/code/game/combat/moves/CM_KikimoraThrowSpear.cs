/*
 * Throws one spear at the current target in two stages. The throw animation event spawns a launch
 * prefab at the thrower and subscribes to that prefab's events. When the prefab reports a "Peak"
 * animation event, a landing spear is spawned at the target's predicted position with a layer mask
 * taken from the target's layer.
 */
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
	internal class CM_KikimoraThrowSpear : CombatMoveScript
	{
		public GameObject SpearLaunchGO;
		public GameObject SpearGO;
		public string ThrowAnimation;
		public string ThrowEvent;
		public float AnticipationTime = 0.5f;

		private void OnSpearLaunchEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			// The handler receives every event posted by the launched prefab, so anything that is
			// not an animation event is ignored.
			if (eventId != DorvinoEvents.AnimationEvent)
			{
				return;
			}

			var tempoEventData = eventArgs as AnimationEventArgs;
			if (tempoEventData.AnimationEvent == "Peak")
			{
				// No spear is spawned if the target has been lost by the time the launch reaches
				// its peak.
				if (state.CurrentTarget)
				{
					var pos = GetFuturePlayerPos();
					var go = SpearGO.Spawn(pos);

					var spear = go.GetComponent<KikimoraSpearBehaviour>();
					if (spear && state.CurrentTarget)
					{
						spear.TargetLayer =  1 << state.CurrentTarget.gameObject.layer;
					}
				}
			}
		}

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

			if (animationName == this.ThrowAnimation && eventName == this.ThrowEvent)
			{
				var prefabSpawn = SpearLaunchGO.Spawn(sourceEntity.transform.position);
				// This local hides the inherited entity field inside this block.
				var entity = prefabSpawn.GetComponent<Entity>();

				entity.RegisterForEvents(OnSpearLaunchEvent);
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
			// The predicted point is the target position plus normalised facing times speed times
			// AnticipationTime; for example, speed 2 with 0.5 seconds gives a point 1 unit ahead.
			var tempDistance = (targetDirection.normalized * movementData.DesiredSpeed.magnitude) * this.AnticipationTime;
			var futurePosition = state.CurrentTarget.position + tempDistance;

			return futurePosition;
		}
	}
}
