/*
 * Turns a damaging hit from behind into a stun. When the entity takes damage with willpower left
 * and the attack's x direction has the same sign as its facing, it runs the configured combat move
 * as "stunned", removes Stunned from its available states and announces a status effect. Only one
 * backstab runs at a time.
 */
using NodeCanvas.Framework;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.components;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.behaviours {
	class Backstabbed : DorvinoBehaviour {
		[Strings.DorvinoPropertyAttribute ("dorvino.code.game.Strings+CombatMoveNames.Values")]
		public string CombatMoveName = string.Empty;
		public float StunDuration = 4f;

		private bool isStabbed = false;

		private CharacterState charState;

		public override void GetReferences() {
			base.GetReferences();
			charState = GetComponent<CharacterState>();
		}

		protected override void OnSelfEvent (uint eventId, DorvinoEventArgs eventArgs) {
			base.OnSelfEvent (eventId, eventArgs);

			if (eventId == DorvinoEvents.Hit) {
				OnHit (eventArgs);
			}

			if (eventId == DorvinoEvents.CombatMoveEnded) {
				OnCombatMoveEnded(eventArgs);
			}
		}

		private void OnCombatMoveEnded(DorvinoEventArgs eventArgs) {
			CombatMoveEndedEventArgs args = eventArgs as CombatMoveEndedEventArgs;
			if (args.Name == CombatMoveName) {
				isStabbed = false;
				// The move with the configured name ending is what clears the flag and makes
				// Stunned available again.
				charState.AddToAvailableStates(LifecycleState.Stunned);
			}
		}

		private void OnHit(DorvinoEventArgs eventArgs) {
			HitResultsEventArgs results = eventArgs as HitResultsEventArgs;
			if (results.DamageTaken <= 0){ return;}

			var stats = GetComponent<CharacterStats>();
			if (stats.CurrentWillpower <= 0) {return;}

			Vector2 directionOfAttack = results.DirectionOfAttack;
			MovementData md = GetComponent<MovementData>();
			// Matching signs mean the attack travels the way the entity faces, so it came from
			// behind. For example, facing x 1 and attack x 0.8 qualifies, while a zero direction
			// never does.
			if (Mathf.Sign (md.Facing.x) != Mathf.Sign (directionOfAttack.x) || directionOfAttack == Vector2.zero) {return;}

			if (isStabbed) { return; }

			var bb = GetComponent<Blackboard>();
			// The blackboard must hold a LayerMask under "target_layer".
			LayerMask targetLayer = bb.GetValue<LayerMask> ("target_layer");

			var cms = GetComponent<CombatMoves> ();
			cms.ExecuteCombatMove (CombatMoveName, "stunned", targetLayer);
			isStabbed = true;

			charState.RemoveFromAvailableStates(LifecycleState.Stunned);
			
			Globals.Instance.Events.PostPersistentEvent (DorvinoEvents.NewStatusEffect, new StatusEffectEventArgs () {
				EffectName = "stunned",
				Duration = this.StunDuration,
				Entity = this.entity
			});
		}
	}
}
