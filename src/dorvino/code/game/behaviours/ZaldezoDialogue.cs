using dorvino.code.engine;
using dorvino.code.engine.audio;
using dorvino.code.game.behaviours;
using dorvino.code.game.ui;
using dorvino.code.game.utils;
using FMODUnity;
using UnityEngine;

namespace dorvino.code.game.behaviours
{
    /// <summary>
    /// This makes Zaldezo "think out loud" with a thought bubble.
    /// The thought bubble disappears after a while or if the player
    /// runs away from where Zaldezo thought (the thoughtOrigin).
    /// </summary>
    public class ZaldezoDialogue : DorvinoBehaviour
    {
        /// <summary>
        /// Prefab that is spawned once in GetReferences and parented to this object.
        /// </summary>
        public SpeechBubble SpeechBubbleGO;
        public Vector2 SpeechBubbleOffset;

        private string currentText;
        private SpeechBubble speechBubble;
        private float timeToSilent;
        private Vector3 thoughtOrigin;
        private float distanceToSilent;
        private bool thinking = false;
        private bool waitUntilAudioEnds = false;
        private AudioEventInstance thoughtAudio;

        public override void GetReferences()
        {
            speechBubble = SpeechBubbleGO.Spawn();
            // With audio, the bubble closes when the audio stops. Without audio, it closes after a
            // timeout or when Zaldezo moves too far from thoughtOrigin.
            speechBubble.StaticPosition = true;
            speechBubble.gameObject.name = "zaldezo_speech_bubble";
            speechBubble.transform.SetParent(transform);
            speechBubble.transform.localPosition = SpeechBubbleOffset;
            speechBubble.Hide(true);
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            switch (eventId)
            {
                case DorvinoEvents.ThinkOutLoud:
                    {
                        ThinkOutLoud(eventArgs);
                        break;
                    }
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (thinking)
            {
                // The bubble flips when Zaldezo is left of where the thought started.
                bool orientation = transform.position.x < thoughtOrigin.x;
                speechBubble.CurrentParentOrientation = transform.localScale.x;
                speechBubble.Flipped = orientation;

                if (waitUntilAudioEnds)
                {
                    // While voiced, the time and distance limits are not checked at all.
                    if (!thoughtAudio.isValid() || thoughtAudio.isStopped())
                    {
                        thinking = false;
                        waitUntilAudioEnds = false;
                        speechBubble.Hide(false);

                        // Cleared when a voiced thought ends or is cut off, matching where it was
                        // set in ThinkOutLoud.
                        DorvinoAudioManager.IsThoughtOpen = false;

                        thoughtAudio = AudioEventInstance.Empty;
                    }
                }
                else if (speechBubble.FinishedAnimation)
                {
                    // The countdown starts only after the bubble's show animation has finished.
                    timeToSilent -= DorvinoTime.GetElapsedGameTime(null);
                    float distance = Vector2.Distance(transform.position, thoughtOrigin);
                    if (timeToSilent < 0 || distance > distanceToSilent)
                    {
                        thinking = false;
                        speechBubble.Hide(false);
                    }
                }
            }
        }

        public void ThinkOutLoud(DorvinoEventArgs eventArgs)
        {
            var args = eventArgs as ThinkOutLoudEventArgs;
            thoughtOrigin = args.ThoughtOrigin;
            distanceToSilent = args.DistanceToForget;
            timeToSilent = args.TimeToForget;
            speechBubble.SetTextKey(args.TextKey);
            // A scale of 0 would make the bubble invisible, so it is treated as 1.
            if (args.ScaleMultiplier == 0) args.ScaleMultiplier = 1; // Just in case LD forgets to set this
            speechBubble.Show(false, args.ScaleMultiplier);
            
            thinking = true;

            var eventId = DorvinoAudioHelper.GetDialogueEventId(args.TextKey);
            var actor = entity.gameObject;

            // A new thought cuts off any line still playing, so only one voiced thought is heard
            // at a time.
            if(thoughtAudio.isValid())
            {
                thoughtAudio.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                thoughtAudio = AudioEventInstance.Empty;
                DorvinoAudioManager.IsThoughtOpen = false;
            }

            // If no FMOD event exists for this text key, the returned instance is invalid and the
            // bubble falls back to the timeout and distance limits.
            thoughtAudio = DorvinoAudioHelper.TryPlaySoundWithID(eventId, actor, true, false);

            if (thoughtAudio.isValid())
            {
                waitUntilAudioEnds = true;
                DorvinoAudioManager.IsThoughtOpen = true; //lipsync
            }
            else
            {
                waitUntilAudioEnds = false;
            }
        }
    }
}
