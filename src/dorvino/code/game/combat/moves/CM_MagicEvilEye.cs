/*
 * Puts a list of buffs on the nearest enemy when the configured animation event fires. Enemies
 * within Radius on EnemyLayer are gathered through DorvinoPhysics. The closest one by 2D distance
 * from the caster is picked, and each buff in BuffsToAdd is added to its BuffHolder with
 * BuffLifetime as the duration.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.utils;
using static dorvino.code.game.Strings;

namespace dorvino.code.game.combat.moves
{
    public class CM_MagicEvilEye : CombatMoveScript
    {
        
        public List<Buff> BuffsToAdd;
        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string EventName;
        public LayerMask EnemyLayer;

        [Header("Search radius for enemies")]
        public float Radius = 10.0f;
        public float BuffLifetime = 10.0f;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (eventName == EventName)
            {
                // Find all enemies in Area
                int size;
                // size tells how many leading entries of enemies are valid; only those are
                // scanned.
                var enemies = DorvinoPhysics.GetAllEnemies(sourceEntity.transform, Radius, EnemyLayer, out size);
                // Find closest by distance
                GameObject closestSelected = null;
                // Holds the best distance so far; the first enemy seeds it, so the 0 start value
                // is never compared.
                var distance = 0.0f;
                for (int i = 0; i < size; i++)
                {
                    var enemie = enemies[i];
                    if (closestSelected == null)
                    {
                        closestSelected = enemie.gameObject;
                        distance = Vector2.Distance(sourceEntity.transform.position, enemie.transform.position);
                    }
                    else
                    {
                        var newDistance = Vector2.Distance(sourceEntity.transform.position, enemie.transform.position);
                        // Strict less-than keeps the earlier enemy on a tie. Example: enemies at 4
                        // and 2.5 units select the second one.
                        if (newDistance < distance)
                        {
                            distance = newDistance;
                            closestSelected = enemie.gameObject;
                        }
                    }
                }
                // Apply Buff on the target
                if (closestSelected != null)
                {
                    // If nothing is in range, or the nearest enemy has no BuffHolder, no buff is
                    // applied; a farther enemy is not tried instead.
                    BuffHolder buffHolder = closestSelected.GetComponent<BuffHolder>();
                    if (buffHolder)
                    {
                        foreach(var buff in BuffsToAdd)
                        {
                            // Every buff gets the same BuffLifetime, with null passed as the
                            // second argument.
                            buffHolder.AddBuff(buff, null, BuffLifetime);
                        }
                    }
                }
            }
        }

    }
}
