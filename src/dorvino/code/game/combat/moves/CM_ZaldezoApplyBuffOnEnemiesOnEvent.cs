/*
 * On the animation event named EventName, finds enemies within Radius on EnemyLayer and gives each
 * one that has a BuffHolder a BuffToAdd lasting BuffLifetime, up to NrOfEnemies.
 */
using UnityEngine;
using dorvino.code.game.buffs;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    class CM_ZaldezoApplyBuffOnEnemiesOnEvent : CombatMoveScript
    {        
        [Strings.DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string EventName;

        [Header("Search radius for enemies")]
        public float Radius = 10;
        public int NrOfEnemies = 10;

        public Buff BuffToAdd;
        public LayerMask EnemyLayer;
        public float BuffLifetime = 5;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (eventName != EventName)
                return;
            
            var hits = DorvinoPhysics.GetAllEnemies(sourceEntity.transform, Radius, EnemyLayer, out int nrHits);

            // The cap counts by index, so hits without a BuffHolder still use up slots; e.g. 12
            // hits with a cap of 10 buff at most the first 10 returned.
            for (int i = 0; i < nrHits && i < NrOfEnemies; i++)
            {
                var hit = hits[i];
                var buffHolder = hit.GetComponent<BuffHolder>();
                if (buffHolder)
                {
                    buffHolder.AddBuff(BuffToAdd, null, BuffLifetime);
                }
            }            
        }
    }
}
