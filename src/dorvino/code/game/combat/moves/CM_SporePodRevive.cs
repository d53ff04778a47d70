/*
 * On the "Peak" animation event, if TargetCreature is set, spawns the "SporePodReviveProjectile"
 * damager at the source and aims it at that creature. The projectile is given the creature's
 * Entity and SpawnParent. The aim point is shifted sideways by a per-species offset taken from the
 * creature's tags and mirrored when the creature faces left. The ballistic distance in this move's
 * Damager data is the distance to that shifted point.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_SporePodRevive : CombatMoveScript
    {
        public LayerMask TargetLayer;

        [HideInInspector]
        public GameObject TargetCreature;

        [HideInInspector]
        public Transform SpawnParent;

        [Header("TargetOffsets")]
        public float WolfOffsetX;
        public float BoarOffsetX;
        public float BearOffsetX;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            if (eventName == "Peak" && TargetCreature)
            {
                SpawnDamager();
            }
        }

        protected void SpawnDamager()
        {
            var damagerID = Globals.Content.Damagers.GetById("SporePodReviveProjectile");
            var spawnedDamager = damagerID.Spawn(sourceEntity.transform.position);

            var creatureToRevive = TargetCreature.GetComponent<Entity>();
            var damagerScript = spawnedDamager.GetComponent<DMG_SporePodReviveProjectile>();

            damagerScript.TargetCreature = creatureToRevive;
            damagerScript.spawnParent = SpawnParent;

            var attackScript = spawnedDamager.GetComponent<DamagerAttackScript>();
            var damagerTemplate = GetComponent<Damager>();

            var offsetX = creatureToRevive.HasTag("corrupted_wolf") ? WolfOffsetX : 0;
            offsetX = creatureToRevive.HasTag("corrupted_boar") ? BoarOffsetX : offsetX;
            // Checked in order, so a creature with several tags takes the last match (bear over
            // boar over wolf); untagged creatures get 0.
            offsetX = creatureToRevive.HasTag("corrupted_bear") ? BearOffsetX : offsetX;

            var facing = creatureToRevive.GetComponent<MovementData>().Facing.x >= 0;
            // A negative facing x flips the offset, e.g. a BearOffsetX of 1.5 becomes -1.5.
            offsetX = !facing ? -1f * offsetX : offsetX;
            Vector3 offsetLocation = new Vector3(offsetX, 0f, 0f);

            var attackDirection = (Vector2)(TargetCreature.transform.position + offsetLocation - sourceEntity.transform.position).normalized;

            damagerTemplate.DamagerData.BallisticProjectileMaxDistance = Vector2.Distance(TargetCreature.transform.position + offsetLocation, sourceEntity.transform.position);

            var attack = CombatRules.ComputeAttackValues(entity, damagerTemplate);
            attackScript.SetProperties(damagerTemplate.DamagerData, attack, default(CombatMoveInstanceData), 1f);
            // Configured with a fresh CombatMoveData instead of this move's settings.
            attackScript.Configure(sourceEntity, new CombatMoveData(), attackDirection, TargetLayer, TargetCreature.transform);
        }
    }
}
