/*
 * Whenever the child skeleton's entity reports a "Complete" animation event, this picks a random
 * name from the animations array and asks that entity to play it. The listener is registered once
 * in Start, on the Entity found on the same object as the SkeletonAnimation.
 */
using System;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;
using Event = Spine.Event;

using Spine;
using Spine.Unity;
using UnityEngine;

[RequireComponent(typeof(AnimationPlayback))]
public class AnimationRandomizer: MonoBehaviour
{
    const string CompleteAnimation = "Complete";
    
    public string[] animations;
   
    private SkeletonAnimation skeleton;
    private Entity skeletonEntity;

    void Start() {
        skeleton = GetComponentInChildren<SkeletonAnimation>();
        skeletonEntity = skeleton.GetComponent<Entity>();
        skeletonEntity.RegisterForEvents(OnAnimationEvent);
    }

    private void OnAnimationEvent(uint eventId, DorvinoEventArgs eventArgs) {
        if (eventId == DorvinoEvents.AnimationEvent) {
            var ea = eventArgs as AnimationEventArgs;
            if (ea.AnimationEvent == CompleteAnimation) {
                // Random.Range with ints excludes the upper bound, so any index from 0 to Length -
                // 1 can be picked; the array must be non-empty when a Complete arrives.
                var next = animations[UnityEngine.Random.Range(0, animations.Length)];

                skeletonEntity.ChangeAnimation(next, true);
            }
        }
    }
}
