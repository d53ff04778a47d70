/*
 * Spawns ToBeSpawned at the hit's point of contact. It only does so when the target exists and
 * carries the "enemy" tag, the attack is melee, and a prefab is assigned. Each check returns
 * early.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagereffects
{
    [CreateAssetMenu(menuName = "Dorvino/Damager Effects/Spawn On Melee")]
    public class DamagerSpawnOnMelee : DamagerEffect
    {
        public GameObject ToBeSpawned;

        public override void Apply(Entity target,
                                   AttackData attackData,
                                   Vector2 direction,
                                   AttackValues damageValues,
                                   DamagerAttackScript damager)
        {
            if (target == null)
                return;

            if (!target.HasTag("enemy"))
                return;

            if (!attackData.CombatMoveSettings.MeleeAttack)
                return;

            if (ToBeSpawned == null)
                return;

            // The spawn uses the point of contact, not the target's position, so it appears where
            // the blow landed.
            ToBeSpawned.Spawn(attackData.PointOfContact);
        }
    }
}
