/*
 * Swaps the Polevik's skin to no_hook when the get_angry animation reaches its Peak event, on
 * whichever skeleton the entity's AnimationPlayback currently shows.
 */
using Spine;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;

namespace dorvino.code.game.combat.moves
{
    public class Cm_PolevikGetAngry : CombatMoveScript
    {
        public override void OnAnimationEvent(string animationName, string eventName, float floatParam, int intParam,
            string stringParam)
        {
            base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
            if (animationName == "get_angry" && eventName == "Peak")
            {
                AnimationPlayback playback = sourceEntity.GetComponent<AnimationPlayback>();
                Spine.Unity.SkeletonAnimation skeleton = playback.CurrentSkeleton;

                // Only the skin changes here; every event still reaches the base handler first.
                skeleton.skeleton.SetSkin("no_hook");


            }
        }
    }
}
