/*
 * Drives the kerchief move through its start, loop and end animations. Each loop event widens the
 * damager's circle and sets its damage bonus from the player's "aggressive" reputation, then
 * spawns a damager until Sneeze loops have fired, after which the end animation plays.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
	public class CM_KerchiefPushback : CombatMoveScript
	{
		public int Sneeze = 3;
		public float CircleRadiusIncrement = 0.2f;
		public float DamageIncrement = 2f;

		private bool isDuringBlowing;
		private float timelapse;
		private int currentSneeze;
		private bool hasBaseCircleRadius;
		private float baseCircleRadius;

		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

			if (animationName == "use_kerchief_start" && eventName != "Complete")
			{
				isDuringBlowing = true;
				// The loop count is reset whenever the start animation reports an event, so each
				// use counts from zero.
				currentSneeze = 0;
				ChangeEntityAnimation("use_kerchief_loop", true);
			}

			if (animationName == "use_kerchief_loop" && eventName != "Complete")
			{
				var damager = GetComponent<Damager>();
				var reputation = DorvinoGame.CurrentGame.Player.Reputation;
				var kerchiefPower = reputation.GetReputationData("aggressive");
				var loops = kerchiefPower.Value;
				// Example: a reputation value of 3 gives 3 * 0.2 = 0.6 extra radius and a damage
				// bonus of 3 * 2 = 6.
				var circleRadiusInc = loops * CircleRadiusIncrement;
				var damageIncrement = loops * DamageIncrement;
				// Radius is the original value plus the bonus, and the damage bonus is overwritten.
				if (!hasBaseCircleRadius)
				{
					// The radius is cached only once for this instance, so later loops add the
					// bonus to the unmodified value instead of stacking it.
					baseCircleRadius = damager.DamagerData.CircleRadius;
					hasBaseCircleRadius = true;
				}
				damager.DamagerData.CircleRadius = baseCircleRadius + circleRadiusInc;
				damager.DamageMods.DamageBonus = damageIncrement;
				currentSneeze++;

				// currentSneeze is incremented before this check: with Sneeze 3, loop events 1 to
				// 3 spawn a damager and the fourth plays the end animation.
				if (currentSneeze <= Sneeze)
				{
					entity.PostSelfEvent(DorvinoEvents.SpawnDamager);
				}
				else
				{
					ChangeEntityAnimation("use_kerchief_end", false);
				}
			}
		}
	}
}
