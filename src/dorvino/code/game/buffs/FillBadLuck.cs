/*
 * On apply, raises the holder's bad luck by its full MaxBadLuck stat, clears the player's curses,
 * and spawns the optional VFX at the holder before running the base apply.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.utils;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Fill Bad Luck")]
    class FillBadLuck : BuffEffect
    {
        public GameObject VFX;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            CharacterStats characterStats = buffTarget.GetComponent<CharacterStats>();
            // The whole maximum is added regardless of the current bad luck value.
            characterStats.IncreaseBadLuck(characterStats[Stat.MaxBadLuck], "Undefined");
            DorvinoGame.CurrentGame.Player.Charms.ClearCurses(buffTarget);

            if (VFX)
            {
                VFX.Spawn(buffTarget.transform);
            }

            base.OnApply(buffTarget, buffDuration);
        }
    }
}
