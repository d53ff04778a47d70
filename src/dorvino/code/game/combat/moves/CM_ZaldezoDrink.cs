/*
 * When the configured animation event fires, posts DrinkUsed on the entity and then a regeneration
 * event whose amount is HealthRegenerated times the entity's MaxWillpower stat, spread over
 * RegenerationDuration.
 */
using Cysharp.Text;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.combat.moves
{
	public class CM_ZaldezoDrink : CombatMoveScript
	{
		[Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
		public string AnimationEvent;
		[Header("Percent from max health")]
		[Range(0, 1)]
		public float HealthRegenerated;
		public float RegenerationDuration = 0.1f;


		public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
		{
			base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

			if ( eventName == AnimationEvent )
			{
				sourceEntity.PostSelfEvent( DorvinoEvents.DrinkUsed );
				CharacterStats stats = sourceEntity.GetComponent<CharacterStats>();
				// This is a fraction times the stat: 0.25 with a MaxWillpower of 200 gives 50
				// regenerated.
				float healthRegenerated = HealthRegenerated * stats[ Stat.MaxWillpower ];

				sourceEntity.PostSelfEvent( DorvinoEvents.EntityHealthRegeneration, new HealthRegenerationEventArgs { HealthRegenerated = healthRegenerated, Duration = RegenerationDuration } );
			}
		}
	}
}
