/*
 * Tags a Koschei weapon object with its KoscheiWeaponType; it has no behaviour of its own.
 */
using UnityEngine;

using dorvino.code.engine;
using dorvino.code.game.combat;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class KoscheiWeaponBehaviour : MonoBehaviour
    {
        public KoscheiWeaponType WeaponType;
    }
}
