/*
 * Drives a falling arrow through its own animation events. At the Peak of "fall" or "short_fall",
 * it spawns a "Circular" damager armed from its own Damager. At Complete, it kills itself if
 * BreakOnHitZaldezo is set and a Player-layer collider lies within TargetCheckRadius. Otherwise it
 * becomes an obstacle: it enables its collider, sends the bounds to the pathfinding grid through a
 * persistent event and goes idle. A Hit event removes the obstacle again.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
	internal class NightingaleSkyArrowBehaviour : DorvinoBehaviour
	{
		const float TargetCheckRadius = 0.5f;
		public LayerMask TargetLayer;

		Collider2D obstacleCollider;
		public bool BreakOnHitZaldezo;

		CharacterStats charStats;

		public override void GetReferences()
		{
			base.GetReferences();
			obstacleCollider = GetComponent<Collider2D>();
			charStats = GetComponent<CharacterStats>();
		}

		protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			base.OnSelfEvent(eventId, eventArgs);

			if (eventId == DorvinoEvents.AnimationEvent)
			{
				var eventArgument = eventArgs as AnimationEventArgs;
				if (eventArgument.AnimationName == "fall" || eventArgument.AnimationName == "short_fall")
				{
					if (eventArgument.AnimationEvent == "Complete")
					{
						if (BreakOnHitZaldezo)
						{
							// The mask holds only the Player layer's bit, so colliders on other
							// layers are ignored.
							Collider2D otherTarget = Physics2D.OverlapCircle(base.transform.position, TargetCheckRadius, 1 << LayerMask.NameToLayer("Player"));
							if (otherTarget)
							{
								charStats.ForceKillEnemy();
							}
							else { AddAsObstacle(); }

						}
						else
						{
							AddAsObstacle();
						}
					}
				}


				if (eventArgument.AnimationName == "fall" || eventArgument.AnimationName == "short_fall")
				{
					if (eventArgument.AnimationEvent == "Peak")
					{
						SpawnDamager();
					}
				}
			}
			else if (eventId == DorvinoEvents.Hit)
			{
				RemoveAsObstacle();
			}
		}

		void AddAsObstacle()
		{
			// Enabled before UpdatePathfinding reads the bounds, since a disabled Collider2D
			// reports empty bounds.
			obstacleCollider.enabled = true;
			UpdatePathfinding();
			entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs { AnimationName = "idle", Loop = false });
		}

		/// <summary>
		/// Disables the collider and re-posts its last bounds so pathfinding rescans that area.
		/// </summary>
		void RemoveAsObstacle()
		{
			// Captured first because the bounds are empty once the collider is disabled.
			Bounds lastBounds = obstacleCollider.bounds;
			obstacleCollider.enabled = false;
			Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateGridForObject,
				new ObstacleColliderBoundsEventArgs {
					ColliderBounds = lastBounds });
		}

		void UpdatePathfinding()
		{
			Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.UpdateGridForObject,
				new ObstacleColliderBoundsEventArgs {
					ColliderBounds = obstacleCollider.bounds });
		}

		void SpawnDamager()
		{
			DamagerID circularDamager = Globals.Content.Damagers.GetById("Circular");
			DamagerID damager = circularDamager.Spawn(transform.position);

			var s = damager.GetComponent<DamagerAttackScript>();
			var d = GetComponent<Damager>();
			var attackValues = CombatRules.ComputeAttackValues(entity, d, null);
			s.SetProperties(d.DamagerData, attackValues, new CombatMoveInstanceData(), 1f);
			s.Configure(entity, new CombatMoveData(), Vector2.zero, TargetLayer, null);
		}
	}
}
