/*
 * Switches the CombatDebugSystem on while the item is equipped and off when it is unequipped. The
 * system is looked up on the object named "entity_systems" on each call, and the call silently
 * does nothing when that object or component is missing.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.entitysystems;

namespace dorvino.code.game.items
{
    public class EffectEnableDebugMode : ItemEffect
    {
        public override void OnEquip(Entity targetEntity)
        {
            base.OnEquip(targetEntity);

            EnableCombatDebugSystem(true);
        }

        public override void OnUnequip(Entity targetEntity)
        {
            base.OnUnequip(targetEntity);

            EnableCombatDebugSystem(false);
        }

        private void EnableCombatDebugSystem(bool enabled)
        {
            // GameObject.Find returns only active objects, so an inactive "entity_systems" object
            // counts as missing.
            GameObject entitySystems = GameObject.Find("entity_systems");

            if (!entitySystems)
            {
                return;
            }

            CombatDebugSystem combatDebugSystem = entitySystems.GetComponent<CombatDebugSystem>();

            if (!combatDebugSystem)
            {
                return;
            }

            combatDebugSystem.enabled = enabled;
        }
    }
}
