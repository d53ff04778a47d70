/*
 * Grenade throw that shows a target indicator in front of the thrower until the projectile is set
 * up. The indicator is spawned at start and moved each update along the facing, currentRange units
 * out. OnDamagerPostConfig prepares the DMG_BallisticProjectile's flight, marks the grenade as
 * launched and recycles the indicator. If the move ends without a launch, the indicator is
 * recycled then.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
	internal class CM_ThrowGrenade : CombatMoveScript
	{
		public GameObject IndicatorTemplate;
		public float TimeUntilThrow = 1.4657f;
		public float MaxRange = 10;

		float currentRange;
		GameObject indicator;
		bool grenadeLaunched;

		public override void OnCombatMoveStart()
		{
			indicator = IndicatorTemplate.Spawn(sourceEntity.transform);
			grenadeLaunched = false;
			currentRange = MaxRange;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			if(indicator)
			{
				// Facing (0,-1) with range 10 puts the indicator 10 units below the thrower.
				indicator.transform.position = sourceEntity.transform.position + (Vector3)movementData.Facing.normalized * currentRange;
			}
		}

		public override void OnDamagerPostConfig(DamagerAttackScript damager)
		{
			base.OnDamagerPostConfig(damager);

			var projectile = damager as DMG_BallisticProjectile;
			projectile.SetupInitialFlightData();
			grenadeLaunched = true;
			indicator.Recycle();
		}

		public override void OnCombatMoveEnd()
		{
			base.OnCombatMoveEnd();
			// grenadeLaunched keeps the indicator from being recycled a second time after
			// OnDamagerPostConfig has already done it.
			if(!grenadeLaunched && indicator != null)
			{
				indicator.Recycle();
				indicator = null;
			}
		}
	}
}
