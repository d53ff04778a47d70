/*
 * Abstract ScriptableObject for one effect of a damager hit. OnHit calls Apply on each listed
 * effect, passing the target, attack data, direction, attack values and damager.
 */
using dorvino.code.engine;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.user_data.data;
using UnityEngine;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;



namespace dorvino.code.game.combat.datatypes
{
    public abstract class DamagerEffect : ScriptableObject
    {
        public abstract void Apply(Entity target, AttackData attackData, Vector2 direction, AttackValues damageValues, DamagerAttackScript damager);
    }
}
