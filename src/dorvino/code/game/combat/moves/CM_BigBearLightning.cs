/*
 * Runs a repeated lightning attack. The balalightning_start animation hands over to a looping
 * balalightning_loop. Each loop's Peak drops a bolt near the current target, and each loop's
 * Complete counts one strike, switching to balalightning_end once NoOfLightningStrikes loops have
 * finished. The strike counter is reset at every move start.
 */
using UnityEngine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    public class CM_BigBearLightning : CombatMoveScript
    {
        public float LightningOffset = 3f;
        public float LightningDelay = .2f;
        public int NoOfLightningStrikes = 1;
        public GameObject Lighning;

        private int currentLightningCount;

        public override void OnCombatMoveStart()
        {
            base.OnCombatMoveStart();
            currentLightningCount = 0;
        }

        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);

            if (animationName == "balalightning_start" && eventName == "Complete")
            {
                ChangeEntityAnimation("balalightning_loop", true);
            }
            else if (animationName == "balalightning_loop" && eventName == "Complete")
            {
                currentLightningCount++;
                // The count is compared for equality after incrementing, so with the default of 1
                // the end animation starts after the first full loop.
                if (currentLightningCount == NoOfLightningStrikes)
                {
                    ChangeEntityAnimation("balalightning_end", false);
                }
            }
            else if (animationName == "balalightning_loop" && eventName == "Peak")
            {
                SpawnLightning();
            }

        }

        void SpawnLightning()
        {
            // With no current target no bolt is spawned, but that loop still counts toward
            // NoOfLightningStrikes.
            if (state.CurrentTarget ==null)
            {
                return;
            }

            Vector2 targetPos = state.CurrentTarget.transform.position;
            Vector2 strikePosition = targetPos+RandomTargetOffset();
            GameObject boltInstance = Lighning.Spawn(strikePosition);
            PerunLightningBoltBehaviour lightning = boltInstance.GetComponent<PerunLightningBoltBehaviour>();
            lightning.SourceEntity = sourceEntity;

        }

        Vector2 RandomTargetOffset()
        {
            // Random.insideUnitCircle lies within radius 1, so the bolt lands up to
            // LightningOffset units (3 by default) from the target, in any direction.
            return LightningOffset * Random.insideUnitCircle;
        }
    }
}
