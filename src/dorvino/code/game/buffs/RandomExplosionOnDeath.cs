/*
 * When the buff target kills an entity tagged "enemy" with the weapon type this effect is bound
 * to, there is a ChanceToExplode percent chance of an explosion at the victim's position. The
 * explosion is a "Circular" damager spawned there and configured from the Damager component on
 * this buff's own GameObject, with the attacker's attack values and TargetMask, followed by the
 * ExplosionVFX.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;
using dorvino.code.game.components;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.utils;
using UnityEngine.Events;
using static dorvino.code.game.Strings;
using Rewired;

namespace dorvino.code.game.buffs
{
    [AddComponentMenu("Dorvino/Buffs/Buff - Random explosion on death")]
    class RandomExplosionOnDeath : WeaponBuffEffect
    {
        [Range(0, 100)]
        public float ChanceToExplode = 1f;

        public LayerMask TargetMask;

        public GameObject ExplosionVFX;

        public override void OnBuffEvent(BuffEvent eventId, Entity buffTarget, Entity other = null, HitResultsEventArgs hitResults = null)
        {
            // WeaponType on the right side is the weapon type this effect is bound to, so kills
            // with other weapons are ignored.
            if (eventId == BuffEvent.HasKilledOther && hitResults != null && hitResults.WeaponType == WeaponType && other != null && other.HasTag("enemy") && other != null)
            {
                if (!MathHelpers.Chance100(ChanceToExplode))
                    return;

                SpawnDamager(buffTarget, other);

                ExplosionVFX.Spawn(other.transform.position);
            }
            base.OnBuffEvent(eventId, buffTarget, other);
        }

        protected void SpawnDamager(Entity buffTarget, Entity other)
        {
            var damagerPrefab = Globals.Content.Damagers.GetById("Circular");
            var damagerInstance = damagerPrefab.Spawn(other.transform.position);

            var damagerScript = damagerInstance.GetComponent<DamagerAttackScript>();
            
            // A Damager component must sit on the same GameObject as this buff. Its data and
            // computed attack values set up the spawned damager.
            var damagerTemplate = GetComponent<Damager>();

            var attackValues = CombatRules.ComputeAttackValues(buffTarget, damagerTemplate, null);

            damagerScript.SetProperties(damagerTemplate.DamagerData, attackValues, default, 1);
            // The damager is owned by the buff target and hits only layers in TargetMask. It gets
            // an empty CombatMoveData and a zero vector.
            damagerScript.Configure(buffTarget, new CombatMoveData(), Vector2.zero, TargetMask, null);
        }
    }
}
