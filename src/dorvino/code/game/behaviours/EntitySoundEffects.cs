/*
 * Plays sounds for an entity: a one-shot on spawn, a looping sound that is stopped and released
 * when the component is disabled or destroyed, and sounds mapped to animation events. Mappings in
 * AudibleEvents are indexed once in GetReferences by event id and parameter. Animation events look
 * them up under the custom animation event id, with the animation and event names as the
 * parameter.
 */
using System.Collections.Generic;

using UnityEngine;

using dorvino.code.game.components;

using dorvino.code.engine.audio;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours {
    public class EntitySoundEffects : DorvinoBehaviour
    {

        private Dictionary<string, AudibleEventData> eventsLookup;

        [FMODUnity.EventRefAttribute]
        public string OnSpawnSoundID;

        [FMODUnity.EventRefAttribute]
        public string LoopSoundID;

        [HideInInspector]
        public AudioEventInstance LoopSoundFMODEvent;

        [HideInInspector]
        public List<AudibleEventData> AudibleEvents;

        private bool hasCustomAnimationEvents;


        private string GetKey(string eventId, string parameter)
        {
            // Keys join id and parameter with a colon, and a null parameter gives a key that ends
            // in the colon.
            return eventId + ":" + parameter;
        }

        public override void GetReferences()
        {
            base.GetReferences();
            DorvinoAudioHelper.TryPlaySoundWithID(OnSpawnSoundID, gameObject);
            // The loop instance is kept so OnDisable and OnDestroy can stop it.
            LoopSoundFMODEvent = DorvinoAudioHelper.TryPlaySoundWithID(LoopSoundID, gameObject);

            hasCustomAnimationEvents = false;
            eventsLookup = new Dictionary<string, AudibleEventData>();
            if (AudibleEvents != null)
            {
                foreach (AudibleEventData audibleEvent in AudibleEvents)
                {
                    // Dictionary.Add throws if two entries share the same id and parameter.
                    eventsLookup.Add(GetKey(audibleEvent.AudibleEventId, audibleEvent.Parameter), audibleEvent);
                    // Without any CustomAnimationEvent entry, animation events skip the lookup
                    // entirely.
                    if (audibleEvent.AudibleEventId == "CustomAnimationEvent") {
                        hasCustomAnimationEvents = true;
                    }
                }
            }

        }

        /// <summary>
        /// Does the same lookup as the animation branch of OnSelfEvent, taking the names as
        /// separate arguments.
        /// </summary>
        private void animation_Event(
            string animationName,
            string eventName,
            float floatParam,
            int intParam,
            string stringParam)
        {
            if (hasCustomAnimationEvents)
            {
                string key = GetKey(animationName, eventName);
                TryPlaySound(Strings.AudibleEvents.CustomAnimationEvent, key);
            }
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);

            if(eventId!=DorvinoEvents.AnimationEvent)
            {
                return;
            }

            AnimationEventArgs aeArgs = eventArgs as AnimationEventArgs;

            if (hasCustomAnimationEvents)
            {
                // For animation death with event Start the parameter is death:Start, so a matching
                // entry needs its Parameter set to that text.
                string key = GetKey(aeArgs.AnimationName, aeArgs.AnimationEvent);
                TryPlaySound(Strings.AudibleEvents.CustomAnimationEvent, key);
            }
        }

        private void TryPlaySound(string audibleEventId, string parameter=null)
        {
            string key = GetKey(audibleEventId, parameter);
            if (eventsLookup.TryGetValue(key, out AudibleEventData eventData)) {
                if (eventData.SoundEventId != string.Empty) {
                    DorvinoAudioHelper.TryPlaySoundWithID(eventData.SoundEventId, gameObject);
                }
            }
        }

        private void OnDisable()
        {
            // isValid is false for an instance that never started or was already released, so
            // running both OnDisable and OnDestroy releases it only once.
            if (LoopSoundFMODEvent.isValid())
            {
                LoopSoundFMODEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                LoopSoundFMODEvent.release();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (LoopSoundFMODEvent.isValid())
            {
                LoopSoundFMODEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                LoopSoundFMODEvent.release();
            }
        }
    }
}
