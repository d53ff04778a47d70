/*
 * Builds FMOD event paths for cutscenes and dialogue lines, and starts sound instances, attaching
 * them to a source object when one is given. All three TryPlaySoundWithID overloads end in the
 * GameObject version, which returns AudioEventInstance.Empty for an empty ID or a failed creation.
 */
using System;
using dorvino.code.engine;
using dorvino.code.engine.audio;
using UnityEngine;

namespace dorvino.code.game.utils
{
    public static class DorvinoAudioHelper
    {
        public static string GetCutsceneEventId(string cutsceneName)
        {
            return String.Format("event:/cutscenes/{0}", cutsceneName);
        }

        public static string GetDialogueEventId(string lineId)
        {
            return String.Format("event:/dialogues/{0}", lineId);
        }

        public static AudioEventInstance TryPlaySoundWithID(string SoundEventID)
        {
            // The cast picks the GameObject overload; a bare null would match both the Transform
            // and GameObject overloads.
            return TryPlaySoundWithID(SoundEventID, (GameObject)null);
        }

        public static AudioEventInstance TryPlaySoundWithID(string SoundEventID, Transform source = null, bool releaseOnStop = true, bool logMissingSounds = true)
        {
            return TryPlaySoundWithID(SoundEventID, source == null ? null : source.gameObject, releaseOnStop, logMissingSounds);
        }

        public static AudioEventInstance TryPlaySoundWithID(string SoundEventID, GameObject source = null, bool releaseOnStop = true, bool logMissingSounds = true)
        {
            if (string.IsNullOrEmpty(SoundEventID))
                return AudioEventInstance.Empty;

            AudioEventInstance audioInstance;
            // Any exception during creation counts as a missing event, and it is logged only when
            // logMissingSounds is set.
            try
            {
                audioInstance = AudioRuntimeManager.CreateInstance(SoundEventID);
            }
            catch (Exception)
            {
                if (logMissingSounds)
                {
                    DorvinoDebug.Log("SFX not found in FMOD: " + SoundEventID);
                }

                return AudioEventInstance.Empty;
            }

            if (source != null)
            {
                AudioRuntimeManager.AttachInstanceToGameObject(audioInstance, source.transform);
            }

            // With releaseOnStop, the instance is released right after starting and before the
            // handle is returned.
            audioInstance.start();
            if (releaseOnStop)
                audioInstance.release();

            return audioInstance;
        }
    }
}
