/*
 * Spawns the configured VFX prefab on the struck entity's transform on every hit. There is no
 * chance roll and no other condition.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.damagereffects
{
    [CreateAssetMenu(menuName = "Dorvino/Damager Effects/Spawn VFX on hit")]
    class DamagerSpawnVFXOnHit : DamagerEffect
    {
        [Header("VFX")]
        public GameObject VFX;

        public override void Apply(Entity target,
                                   AttackData attackData,
                                   Vector2 direction,
                                   AttackValues damageValues,
                                   DamagerAttackScript damager)
        {
            // The call passes false where the fork lightning ball passes true to the same method.
            VFX.SpawnAsVFX(target.transform, false);
        }
    }
}
