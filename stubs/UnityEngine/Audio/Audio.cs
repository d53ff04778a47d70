// Stand-in for Unity's audio module (UnityEngine AudioSource; UnityEngine.Audio AudioMixerGroup): play state and clock kept, no sound.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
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
    public class AudioMixerGroup : Object
    {
    }
}
