/*
 * Spawns one copy of SpawnObject at the position of each entity the base class selects. It does
 * nothing when either the object or the target is missing.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.datatypes
{
    [CreateAssetMenu(menuName = "Dorvino/Crafting/WeaponBreakEffects/SpawnObjectsAtTargets")]
    public class WBE_SpawnObjectOnTargets : WBE_AffectTargets
    {
        public GameObject SpawnObject;

        public override void Target(Entity target)
        {
            if(SpawnObject == null)
            {
                return;
            }

            if(target == null)
            {
                return;
            }

            SpawnObject.Spawn(target.transform.position);
        }
    }
}
