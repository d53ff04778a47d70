/*
 * Replays the frost bolt animation by counting Complete events of "shoot_frost_bolt", then
 * finishes with the recovery variant.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves
{
    internal class CM_StuhacBossBolt : CombatMoveScript
    {

        public int NumberOfBolts = 3;
        int currentBoltCount = 0;

        override public void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam, string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if(animationName == "shoot_frost_bolt" && eventName == "Complete")
            {
                currentBoltCount++;
                // With NumberOfBolts 3, the first Complete makes the count 1 and replays the shot.
                // The second makes it 2, which is not below 2, so the recovery variant plays and
                // the count resets to 0 for the next use.
                if (currentBoltCount < NumberOfBolts-1)
                {
                    ChangeEntityAnimation("shoot_frost_bolt", false);
                }else {
                    currentBoltCount = 0;
                    ChangeEntityAnimation("shoot_frost_bolt_with_recovery", false);
                }
            }
        }
    }
}
