/*
 * An abstract asset base for effects that act when given the owner entity, the weapon's data and
 * the hit results passed to Apply.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.user_data.data;

namespace dorvino.code.game.combat.datatypes
{
    public abstract class WeaponBreakEffect : ScriptableObject
    {
        public abstract void Apply(Entity owner, WeaponData weapon, HitResultsEventArgs hitResults);
    }
}
