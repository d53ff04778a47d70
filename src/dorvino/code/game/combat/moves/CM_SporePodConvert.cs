/*
 * When the "Peak" animation event fires, launches the "SporePodTransformProjectile" damager from
 * the source toward TargetCreature. The ballistic distance in this move's Damager data is set to
 * the current distance to the creature, and the projectile is configured with TargetLayer, the
 * move settings and the creature's transform.
 */
using UnityEngine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using dorvino.code.game.components;


namespace dorvino.code.game.combat.moves
{
    public class CM_SporePodConvert : CombatMoveScript
    {
        public LayerMask TargetLayer;

        [HideInInspector]
        public GameObject TargetCreature;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (eventName == "Peak")
            {
                SpawnDamager();
            }
        }

        protected void SpawnDamager()
        {
            var damagerID = Globals.Content.Damagers.GetById("SporePodTransformProjectile");
            var spawnedDamager = damagerID.Spawn(sourceEntity.transform.position);
            var damagerScript = spawnedDamager.GetComponent<DamagerAttackScript>();
            var damager = GetComponent<Damager>();
            var parent = GetComponent<CombatMove>();

            var attackDirection = (Vector2)(TargetCreature.transform.position - sourceEntity.transform.position).normalized;

            // Set before SetProperties so the projectile travels exactly to the creature.
            damager.DamagerData.BallisticProjectileMaxDistance = Vector2.Distance(TargetCreature.transform.position, sourceEntity.transform.position);

            var attack = CombatRules.ComputeAttackValues(entity, damager);
            damagerScript.SetProperties(damager.DamagerData, attack, default(CombatMoveInstanceData), 1f);
            damagerScript.Configure(sourceEntity, settings, attackDirection, TargetLayer, TargetCreature.transform);
        }
    }
}
