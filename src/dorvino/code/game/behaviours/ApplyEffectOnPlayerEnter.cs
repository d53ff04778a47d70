/*
 * Timed hazard that buffs player 0 while they stand within range and removes the buff when they
 * leave or when the lifetime runs out. At that point it plays a non-looping "death" animation and
 * stops checking distance. When the "appear" animation completes before then, it switches to a
 * looping idle.
 */
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.behaviours {
	public class ApplyEffectOnPlayerEnter : DorvinoBehaviour {

		[Header("Effect Props")] 
		private const float TargetCheckRadius = 0.5f;
		public LayerMask TargetLayer;
		public float GameObjectLifetime = 5f;
		public float BuffEffectRange = 1f;
		public Buff Effect;
		public float IsometricVerticalRatio = 1f;

		private float timeLapse;
		private bool deathTriggered;
		protected Collider2D[] hits;

		private Transform playerTransform;
		private BuffHolder playerBuffHolder;
		private bool effectAdded;

		public override void GetReferences() {
			base.GetReferences();
			hits = new Collider2D[10];
			// The player is fetched once here; if it or its BuffHolder is missing, CheckCollisions
			// does nothing.
			playerTransform = Globals.Instance.CurentGameState.GetPlayer(0).transform;
			if (playerTransform) {
				playerBuffHolder = playerTransform.GetComponent<BuffHolder>();
			}
		}

		public override void OnUpdate() {
			base.OnUpdate();
			// Lifetime counts this entity's elapsed game time, not real time.
			timeLapse += DorvinoTime.GetElapsedGameTime(entity);

			if (!deathTriggered && timeLapse >= GameObjectLifetime) {
				deathTriggered = true;

				// The buff is removed on expiry so the player does not keep it after the hazard is
				// gone.
				if (this.effectAdded) {
					effectAdded = false;
					playerBuffHolder.RemoveBuff(Effect.Id);
				}

				entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs {
					AnimationName = "death",
					Loop = false
				});
			}

			if (!deathTriggered) {
				CheckCollisions();
			}
		}

		protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs) {
			base.OnSelfEvent(eventId, eventArgs);
			if (!deathTriggered) {
				if (eventId == DorvinoEvents.AnimationEvent) {
					var tokens = (eventArgs as AnimationEventArgs);
					if (tokens.AnimationName == "appear" && tokens.AnimationEvent == "Complete") {
						entity.PostSelfEvent(DorvinoEvents.AnimationChanging, new AnimationChangingEventArgs {
							AnimationName = "idle",
							Loop = true,
						});
					}
				}
			}
		}

		protected void CheckCollisions() {
			if (Effect == null || playerTransform == null || playerBuffHolder == null) { return;}

			DorvinoDebug.DrawCircle(transform.position, BuffEffectRange, Color.green);
			// Distance scales the vertical axis by IsometricVerticalRatio before comparing with
			// BuffEffectRange.
			var dis = DorvinoMath.IsometricDistanceHack(transform.position, playerTransform.position, IsometricVerticalRatio);
			// AddBuff is called on every update while in range. effectAdded ensures RemoveBuff
			// runs once after the player leaves.
			if (dis <= BuffEffectRange) {
				effectAdded = true;
				playerBuffHolder.AddBuff(Effect);
			} else {
				if (effectAdded) {
					effectAdded = false;
					playerBuffHolder.RemoveBuff(Effect.Id);
				}
			}
		}
	}
}
