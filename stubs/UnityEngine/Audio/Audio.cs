// Stand-in for Unity's audio module (UnityEngine AudioSource, AudioClip; UnityEngine.Audio AudioMixer, AudioMixerGroup): play state and clock kept, no sound.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioDataLoadState
    {
        Unloaded = 0,
        Loading = 1,
        Loaded = 2,
        Failed = 3
    }

    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }
    }

    public class AudioBehaviour : Behaviour
    {
    }

    public sealed class AudioSource : AudioBehaviour
    {
        private static readonly List<AudioSource> playing = new List<AudioSource>();

        static AudioSource()
        {
            EngineLoop.ResetHandlers += playing.Clear;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }

    public class AudioMixerGroup : Object
    {
    }
}
