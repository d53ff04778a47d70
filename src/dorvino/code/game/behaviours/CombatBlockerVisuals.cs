/*
 * Shows or hides one blocker visual, which is either a Spine SkeletonAnimation or a plain
 * renderer. Raise and Lower start coroutines that wait out a delay, then play the appear or death
 * animation by posting AnimationChanging to the entity. OnSelfEvent waits for those animations to
 * complete, then pauses or loops the skeleton after appear and hides and recycles the object after
 * death.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.enums;
using dorvino.code.game.utils;
using Spine.Unity;

namespace dorvino.code.game.behaviours
{
    public class CombatBlockerVisuals : DorvinoBehaviour
    {
        public bool HideAfterSpawn = true;
        public bool PauseAnimationWhileRaised = true;
        public bool RecycleAfterHidden = true;

        bool isSkeletonAnimation;
        SkeletonAnimation mySkeleton;
        Renderer myRenderer;

        public override void GetReferences()
        {
            base.GetReferences();
            mySkeleton = GetComponent<SkeletonAnimation>();
            myRenderer = GetComponent<Renderer>();
            
            isSkeletonAnimation = mySkeleton != null;
            // The visual is hidden at setup, so a freshly spawned one stays invisible until Raise.
            if (HideAfterSpawn) SetMyVisibility(false);
        }

        /// <summary>
        /// A Renderer must be present on the object, since it is toggled even when there is no
        /// skeleton.
        /// </summary>
        void SetMyVisibility(bool visiblity)
        {
            if(isSkeletonAnimation)
            {
                // Turning the skeleton component off freezes its animation as well.
                mySkeleton.enabled = visiblity;
            }
            myRenderer.enabled = visiblity;
        }

        IEnumerator RaiseCoroutine(float delay = 0.0f)
        {
            yield return new WaitForSeconds(delay);

            SetMyVisibility(true);
            if (isSkeletonAnimation)
            {
                entity.PostSelfEvent(
                    DorvinoEvents.AnimationChanging,
                    new AnimationChangingEventArgs
                    {
                        AnimationName = "appear",
                        Loop = false
                    }
                );
            }
        }

        public void Raise(float delay = 0.0f)
        {
            StartCoroutine(RaiseCoroutine(delay));
        }

        IEnumerator LowerCoroutine(float delay = 0.0f)
        {
            yield return new WaitForSeconds(delay);

            // Without a skeleton there is no death animation to wait for, so the visual is hidden
            // straight away and this class does not recycle it.
            if (isSkeletonAnimation)
            {
                // The skeleton may have been paused after appear, so it is re-enabled for the
                // death animation to play.
                mySkeleton.enabled = true;
                entity.PostSelfEvent(
                    DorvinoEvents.AnimationChanging,
                    new AnimationChangingEventArgs
                    {
                        AnimationName = "death",
                        Loop = false
                    }
                ); 
            }
            else SetMyVisibility(false);
        }

        public void Lower(float delay = 0.0f)
        {
            StartCoroutine(LowerCoroutine(delay));
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            // raise/lower visuals
            if (eventId == DorvinoEvents.AnimationEvent)
            {
                // The payload is expected to be AnimationEventArgs; any other type would leave
                // eventParams null.
                var eventParams = eventArgs as AnimationEventArgs;

                if(eventParams.AnimationName == "death" && eventParams.AnimationEvent == "Complete")
                {
                    SetMyVisibility(false);
                    if(RecycleAfterHidden)
                    {
                        this.Recycle();
                    }
                }

                if (eventParams.AnimationName == "appear" && eventParams.AnimationEvent == "Complete")
                {
                    // With PauseAnimationWhileRaised the skeleton freezes on the last appear
                    // frame; otherwise an idle loop takes over.
                    if (isSkeletonAnimation && PauseAnimationWhileRaised)
                    {
                        mySkeleton.enabled = false;
                    }
                    else
                    {
                        entity.PostSelfEvent(
                            DorvinoEvents.AnimationChanging,
                            new AnimationChangingEventArgs
                            {
                                AnimationName = "idle",
                                Loop = true
                            }
                        ); 
                    }
                }
            }
        }
    }
}
