/*
 * Base for buff effects that carry a WeaponType field, hidden from the Inspector.
 */
using UnityEngine;
using dorvino.code.game.scriptableobjects.crafting;

namespace dorvino.code.game.buffs
{
    abstract class WeaponBuffEffect : BuffEffect
    {
        [HideInInspector]
        public WeaponType WeaponType;
    }
}
