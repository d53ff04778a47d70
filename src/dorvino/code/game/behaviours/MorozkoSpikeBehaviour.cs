/*
 * At the Peak event of any animation on its entity, spawns a "Circular" damager at the entity's
 * position. The damager is armed with attack values computed from this object's own Damager and
 * configured with TargetLayer.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
	public class MorozkoSpikeBehaviour : DorvinoBehaviour
	{
		public LayerMask TargetLayer;

		protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
		{
			base.OnSelfEvent(eventId, eventArgs);

			if (eventId == DorvinoEvents.AnimationEvent)
			{
				var eventArgument = eventArgs as AnimationEventArgs;

				if (eventArgument.AnimationEvent == "Peak")
				{
					DamagerID circularDamager = Globals.Content.Damagers.GetById("Circular");
					DamagerID damager = circularDamager.Spawn(entity.transform.position);
					// The position is set again after spawning, so the damager sits exactly on the
					// entity.
					damager.transform.position = entity.transform.position;

					var s = damager.GetComponent<DamagerAttackScript>();
					var d = GetComponent<Damager>();
					var attackValues = CombatRules.ComputeAttackValues(entity, d, null);
					s.SetProperties(d.DamagerData, attackValues, new CombatMoveInstanceData(), 1f);
					s.Configure(entity, new CombatMoveData(), Vector2.zero, TargetLayer, null);
				}
			}
		}
	}
}
