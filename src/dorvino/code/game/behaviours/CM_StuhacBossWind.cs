/*
 * Boss move that blows a radial wind at the first player. Start spawns the wind effect on the
 * boss. When "radial_wind_blow_start" completes, the loop animation begins and OnUpdate applies
 * the effect each frame. The wind stops after WindDuration game seconds, when the player is within
 * 0.5 units, or when the move is canceled. While the player is inside EffectRadius with no
 * EnvironmentFilterMask obstacle in between, a buff is applied, stamina regeneration is disabled
 * and the player is pushed away. StopBlizzard undoes the buff and the stamina change and ends both
 * animations.
 */
using UnityEngine;
using Spine.Unity;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
	internal class CM_StuhacBossWind : CombatMoveScript
	{
		public float EffectRadius = 3;
		public float WindForceScale = 1;
		public float WindDuration = 3;
		public Buff BuffToBeApplied;
		public GameObject WindVFX;
		public AnimationCurve WindForceCurve;
		public LayerMask EnvironmentFilterMask;

		private bool isDuringWind = false;
		private float timelapse;
		private Transform ZaldezoTransform;
		private PlayerStaminaController staminaController;
		private Entity VFXEntity;
		private BuffHolder bh;
		/// <summary>
		/// Raycast buffer of 10, created in Start. Only whether any hit was found is used.
		/// </summary>
		private RaycastHit2D[] hits;

		private void Start()
		{
			hits = new RaycastHit2D[10];

			// The effect is spawned under the boss's transform and then moved onto its position.
			var windParticles = WindVFX.Spawn(sourceEntity.transform);
			VFXEntity = windParticles.GetComponent<Entity>();
			windParticles.transform.position = sourceEntity.transform.position;
		}

		override public void OnCanceled()
		{
			base.OnCanceled();
			StopBlizzard();
		}
		override public void OnUpdate()
		{
			if (isDuringWind)
			{
				ApplyBlizzardEffect();
				// Time comes from DorvinoTime for this entity, so WindDuration is measured in this
				// entity's game time.
				timelapse += DorvinoTime.GetElapsedGameTime(entity);
				float distance = Vector2.Distance(ZaldezoTransform.position, sourceEntity.transform.position);

				if (timelapse >= WindDuration || distance <= 0.5f)
				{
					StopBlizzard();
				}
			}

		}

		override public void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
			if (animationName == "radial_wind_blow_start" && eventName == "Complete")
			{
				ChangeEntityAnimation("radial_wind_blow_loop", true);
				// The target is always the first player in the game state. Its buff holder and
				// stamina controller are looked up once here; either may be null, and later code
				// checks for that.
				ZaldezoTransform = Globals.Instance.CurentGameState.Players[0].transform;
				bh = ZaldezoTransform.GetComponent<BuffHolder>();
				staminaController = ZaldezoTransform.GetComponent<PlayerStaminaController>();
				timelapse = 0;
				isDuringWind = true;
			}
		}

		private void ApplyBlizzardEffect()
		{
			float distance = Vector2.Distance(ZaldezoTransform.position, sourceEntity.transform.position);
			// The ray stops at the player or at EffectRadius, whichever is nearer, so obstacles
			// beyond the player or outside the radius do not block the wind.
			int hitsNumber = Physics2D.RaycastNonAlloc(sourceEntity.transform.position, (ZaldezoTransform.transform.position - sourceEntity.transform.position).normalized, hits, Mathf.Min(distance, EffectRadius), EnvironmentFilterMask);

			//Exit if zaldezo is behind a wall
			if (hitsNumber != 0)
			{
				if (bh)
				{
					bh.RemoveBuff(BuffToBeApplied.Id);
				}
				if (staminaController)
				{
					staminaController.EnableStaminaRegeneration();
				}

				return;
			}

			if (distance < EffectRadius)
			{
				if (bh)
				{
					bh.AddBuff(BuffToBeApplied);
				}
				if (staminaController)
				{
					staminaController.DisableStaminaRegeneration();
				}

				// Curve input is 1 at the boss and 0 at the edge. With EffectRadius 3 and distance
				// 1.5 the curve is sampled at 0.5, and that value times WindForceScale is the push
				// speed.
				float windForce = WindForceCurve.Evaluate((EffectRadius - distance) / EffectRadius) * WindForceScale;
				Vector2 windDirection = (ZaldezoTransform.transform.position - sourceEntity.transform.position).normalized * windForce;
				// Pushes the player straight away from the boss by force times elapsed game time.
				// It writes the transform position directly instead of going through movement.
				ZaldezoTransform.transform.position += (Vector3)windDirection * DorvinoTime.GetElapsedGameTime(entity);
			}
			else
			{
				if (bh)
				{
					bh.RemoveBuff(BuffToBeApplied.Id);
				}
				if (staminaController)
				{
					staminaController.EnableStaminaRegeneration();
				}
			}
		}

		private void StopBlizzard()
		{
			isDuringWind = false;
			// A dead boss gets no end animation, but the cleanup below still runs.
			if (!sourceEntity.IsDead)
				ChangeEntityAnimation("radial_wind_blow_end", false);
			if (bh)
			{
				bh.RemoveBuff(BuffToBeApplied.Id);
			}
			if (staminaController)
			{
				staminaController.EnableStaminaRegeneration();
			}
			if (VFXEntity)
			{
				// The wind effect is told to play its non-looping "end" animation rather than
				// being removed here.
				VFXEntity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs
				{
					AnimationName = "end",
					Loop = false,
					TimeScale = 1
				});
			}
		}
	}
}
