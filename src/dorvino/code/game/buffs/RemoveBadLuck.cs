/*
 * One-shot cleanse. On apply it removes bad luck, clears the player's curses on the target and
 * spawns the optional VFX, then flags itself so CheckExpired ends the buff.
 */
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs {
    [AddComponentMenu("Dorvino/Buffs/Buff - Remove Bad Luck")]
    class RemoveBadLuck : BuffEffect {

		[Range(0,1)]
		public float BadLuckMultiplier = 1;
		public float BadLuckBonus;
		public GameObject VFX;

		bool isExpired = false;

		public override void OnApply( global::dorvino.code.engine.Entity buffTarget, float buffDuration ) {
			var stats = buffTarget.GetComponent<CharacterStats>();
			// Example: MaxBadLuck 100, multiplier 0.5 and bonus 10 remove 60.
			stats.DecreaseBadLuck( stats[ global::dorvino.code.game.Stat.MaxBadLuck ] * BadLuckMultiplier + BadLuckBonus, true );
			DorvinoGame.CurrentGame.Player.Charms.ClearCurses( buffTarget );
		    if(VFX) {
		        VFX.Spawn(buffTarget.transform);
		    }
            base.OnApply( buffTarget, buffDuration );
			isExpired = true;

		}
		public override bool CheckExpired() {
			return isExpired;
		}
	}
}
