/*
 * Extends the minion dash to leave a trail of FireDamagers. Once the configured animation event
 * fires, a FireDamagers prefab is dropped each time the dasher has moved SpawnDistanceInterval
 * away from the last drop point.
 */
using Rewired;
using Spine.Unity;
using static dorvino.code.game.Strings;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    internal class CM_KrivomjeriDash : CM_MinionDash
    {
        public GameObject FireDamagers;
        public float SpawnDistanceInterval;
        [DorvinoProperty("dorvino.code.game.Strings+AnimationEvents.Values")]
        public string AnimationEvent;
        private Vector2 startingPostion;
        private bool startSpawningDamagers;

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            // The base dash handles the event first. Any animation carrying AnimationEvent then
            // starts the trail from the current position.
            if (eventName == AnimationEvent)
            {
                startSpawningDamagers = true;
                startingPostion = sourceEntity.transform.position;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if(startSpawningDamagers)
            {
                // Measured as straight-line distance from the last drop. With an interval of 1 and
                // 0.4 units per frame, a drop happens on the third frame at 1.2, and measuring
                // restarts from there.
                if(Vector2.Distance(startingPostion, sourceEntity.transform.position) >= SpawnDistanceInterval)
                {
                    startingPostion = sourceEntity.transform.position;
                    ObjectPoolExtensions.Spawn(FireDamagers, sourceEntity.transform.position);
                }
            }
        }
    }
}
