/*
 * At the animation's "Peak" event, spawns the "PsoglavWifeSteak" damager at the source entity's
 * position. It computes attack values from the Damager on this object and configures the steak
 * against TargetLayer, with TargetPsoglav's transform as its target. TargetPsoglav is hidden from
 * the inspector, so code has to assign it before "Peak" is reached.
 */
using UnityEngine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_PsoglavWifeThrowSteak : CombatMoveScript
    {
        public LayerMask TargetLayer;

        [HideInInspector]
        public GameObject TargetPsoglav;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (eventName == "Peak")
            {
                SpawnDamager();
            }
        }

        protected void SpawnDamager()
        {
            DamagerID steakPrefab = Globals.Content.Damagers.GetById("PsoglavWifeSteak");
            DamagerID steak = steakPrefab.Spawn(sourceEntity.transform.position);
            DamagerAttackScript attackScript = steak.GetComponent<DamagerAttackScript>();

            Damager damager = GetComponent<Damager>();
            AttackValues attackValues = CombatRules.ComputeAttackValues(entity, damager, null);

            attackScript.SetProperties(damager.DamagerData, attackValues, default(CombatMoveInstanceData), 1f);
            attackScript.Configure(sourceEntity, new CombatMoveData(), Vector2.zero, TargetLayer, TargetPsoglav.transform);
        }
    }
}
