/*
 * Pops a pooled greeting bubble onto a conversant when its sensor reports an enter event, and
 * shrinks and recycles it on exit. The bubble comes from the GameFeelTweakables prefab and is
 * spawned under this transform. It is then moved half a unit above the conversant's
 * speech_bubble_origin when one exists. greetingObject is the only state: RecycleMe nulls it, so
 * the next enter spawns a fresh bubble. When the actor is judged hidden, or on enter and enable
 * the UI is hidden, the bubble is removed at once without a tween.
 */
using dorvino.code.engine;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;
using DG.Tweening;
using UnityEngine;

namespace dorvino.code.game.behaviours.dialogue
{
    [RequireComponent(typeof(ColliderSensor))]
    class GreetingMessage : DorvinoBehaviour
    {
        private GameObject greetingObject;
        public GameObject optionalGOCheck;
        public bool bypassVisibilityCheck;

        private Vector3 greetingVSpeechOffset = new Vector3(0, .5f, 0);

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Killing the tween first stops a pending shrink's OnComplete from recycling the
            // object a second time.
            if(greetingObject)
            {
                greetingObject.transform.DOKill();
                greetingObject.Recycle();
            }
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (Globals.Instance == null)
                return;

            base.OnSelfEvent(eventId, eventArgs);

            // dialogue in progress
            if (eventId == DorvinoEvents.SensorEnter)
            {
                if(ActorHidden() || DorvinoGame.MetaData.Settings.IsUIHidden)
                {
                    ForceHideGreeting();
                    return;
                }

                GameFeelTweakables gft = Globals.Instance.GameFeelTweakables;

                if(gft.GreetingBubblePrefab == null)
                {
                    return;
                }

                // An existing bubble, such as one still shrinking after an exit, is reused; DOKill
                // below stops that shrink, so its completion callback never recycles it.
                if(greetingObject == null)
	                greetingObject = gft.GreetingBubblePrefab.Spawn(transform, Vector3.zero);

                greetingObject.SetActive(true);
                greetingObject.transform.DOKill();
                greetingObject.transform.localScale = Vector3.zero;
                TryToMatchSpeechBubbleLocation();

                // Scale is reset to zero just above, so every enter replays the 0.3 s elastic pop
                // from nothing.
                greetingObject.transform.DOScale(1f, 0.3f).SetEase(Ease.OutElastic).easeOvershootOrAmplitude = 0.1f;
            }

            // dialog ending
            if (eventId == DorvinoEvents.SensorExit) {
                // On exit only the actor check applies, so a hidden UI still gets the animated
                // shrink.
                if(ActorHidden())
                {
                    if(greetingObject)
                    {
                        ForceHideGreeting();
                    }
                    
                    return;
                }

                if (greetingObject)
                {
                    greetingObject.transform.DOKill();
                    greetingObject.transform.DOScale(0, 0.3f).OnComplete(
                        () =>
                        {
                            RecycleMe();
                        });
                }
            }
        }

        private void TryToMatchSpeechBubbleLocation()
        {
            // Without an encounter parent, a conversant transform or a speech_bubble_origin child,
            // the bubble stays at its spawn point on this transform.
            if (GetComponentInParent<DialogueEncounter>() != null && GetComponentInParent<DialogueEncounter>().conversantTransform != null)
            {
                Transform originTransform = GetComponentInParent<DialogueEncounter>().conversantTransform.FindDeepChild("speech_bubble_origin");
                if(originTransform)
                {
                    greetingObject.transform.position = originTransform.position + greetingVSpeechOffset;
                }
            }
        }

        private void OnEnable()
        {
            if(greetingObject)
            {
                // Re-enabling applies the hide rules again to a bubble left over from earlier.
                if(ActorHidden() || DorvinoGame.MetaData.Settings.IsUIHidden)
                {
                    ForceHideGreeting();
                }
            }
        }

        private void ForceHideGreeting()
        {
            if (greetingObject)
            {
                greetingObject.transform.DOKill();
                greetingObject.transform.localScale = Vector3.zero;
                RecycleMe();
            }
        }

        /// <summary>
        /// Callers must check greetingObject first; nulling it afterwards lets a later enter spawn
        /// a new bubble.
        /// </summary>
        private void RecycleMe()
        {
            greetingObject.Recycle();
            greetingObject = null;
        }

        private bool ActorHidden()
        {
            if (bypassVisibilityCheck)
                return false;

            bool shouldHide = false;
            if (GetComponentInParent<DialogueEncounter>() != null)
            {
               Transform actorTransform = GetComponentInParent<DialogueEncounter>().transform.parent;
                // Checks the first Renderer under the encounter's parent, inactive ones included;
                // Renderer.isVisible is false when no camera renders it.
                if (actorTransform.GetComponentInChildren<Renderer>(true) != null)
                {
                    Renderer actorRenderer = actorTransform.GetComponentInChildren<Renderer>(true);
                    if (!actorRenderer.isVisible)
                    {
                        shouldHide = true;
                    }
                }
            }

            // When set, optionalGOCheck replaces the renderer result entirely: an invisible
            // renderer with an active check object still returns false.
            if(optionalGOCheck != null)
            {
                shouldHide = !optionalGOCheck.activeSelf;
            }

            return shouldHide;
        }
    }
}
