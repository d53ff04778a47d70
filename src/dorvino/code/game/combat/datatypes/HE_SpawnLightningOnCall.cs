/*
 * Remembers every hit entity tagged "enemy" in the hammer's ExtensionsData. When the hammer is
 * called, it pays the bad luck cost and spawns LightningStrike at each remembered enemy that still
 * exists and is alive. The memory lives on the hammer rather than on this shared asset and is
 * emptied after every call.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.components;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.datatypes
{
    [CreateAssetMenu(menuName = "Dorvino/Crafting/HammerExtensions/FlyToNearestOnCall")]

    public class HE_SpawnLightningOnCall : HammerExtension
    {
        public GameObject LightningStrike;

        public override void OnInit(DMG_FlyingHammer hammer)
        {
            base.OnInit(hammer);


        }

        public override void OnHammerHit(DMG_FlyingHammer hammer, Entity other, Vector2 direction)
        {
            base.OnHammerHit(hammer, other, direction);
            // Hits on non-enemies, and null hits, are not remembered.
            if (other && other.HasTag("enemy"))
            {
                var ed = hammer.ExtensionsData;
                ed.HitEnemiesMemory.Add(other);
            }
        }

        public override void OnHammerCall(DMG_FlyingHammer hammer)
        {
            // The cost is paid even when no enemy was hit.
            PayBadLuckCost(hammer);

            var ed = hammer.ExtensionsData;
            foreach (var savedEnemy in ed.HitEnemiesMemory)
            {
                // Destroyed objects and dead entities get no strike.
                if (savedEnemy == null)
                    continue;

                var entity = savedEnemy.GetComponent<Entity>();
                if (entity == null || entity.IsDead)
                    continue;

                var lightningP = ObjectPoolExtensions.Spawn(LightningStrike, savedEnemy.transform.position);
                var bt = lightningP.GetComponent<PerunLightningBoltBehaviour>();
                // Credits the strike to the entity that threw the hammer.
                bt.SourceEntity = hammer.AttackData.SourceEntity;
            }
            // Emptied so the next call only strikes enemies hit after this one.
            ed.HitEnemiesMemory.Clear();
        }
    }
}
