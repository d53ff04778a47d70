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
        private int m_Samples;
        private int m_Channels = 1;
        private int m_Frequency = 44100;
        private AudioDataLoadState m_LoadState = AudioDataLoadState.Loaded;

        private AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Samples = lengthSamples;
            clip.m_Channels = Math.Max(1, channels);
            clip.m_Frequency = Math.Max(1, frequency);
            return clip;
        }

        public float length => m_Samples / (float)m_Frequency;

        public int samples => m_Samples;

        public int channels => m_Channels;

        public int frequency => m_Frequency;

        public AudioDataLoadState loadState => m_LoadState;

        public bool LoadAudioData()
        {
            m_LoadState = AudioDataLoadState.Loaded;
            return true;
        }

        public bool UnloadAudioData()
        {
            m_LoadState = AudioDataLoadState.Unloaded;
            return true;
        }
    }

    public class AudioBehaviour : Behaviour
    {
    }

    public sealed class AudioSource : AudioBehaviour
    {
        private static readonly List<AudioSource> playing = new List<AudioSource>();
        private static bool ticking;

        private bool m_Playing;
        private bool m_Paused;
        private float m_Time;
        private float m_OneShotUntil;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public bool ignoreListenerPause;
        public bool ignoreListenerVolume;
        public bool bypassEffects;
        public int priority = 128;
        public float spatialBlend;
        public float panStereo;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public AudioMixerGroup outputAudioMixerGroup;

        public bool isPlaying => (m_Playing && !m_Paused) || m_OneShotUntil > Time.unscaledTime;

        public float time
        {
            get => m_Time;
            set => m_Time = Mathf.Max(0f, value);
        }

        public int timeSamples
        {
            get => clip != null ? Mathf.RoundToInt(m_Time * clip.frequency) : 0;
            set => m_Time = clip != null ? value / (float)clip.frequency : 0f;
        }

        static AudioSource()
        {
            EngineLoop.ResetHandlers += playing.Clear;
        }

        private static void Track(AudioSource s)
        {
            if (!playing.Contains(s))
            {
                playing.Add(s);
            }
            if (!ticking)
            {
                ticking = true;
                EngineLoop.AddTicker(Tick);
            }
        }

        private static void Tick()
        {
            foreach (AudioSource s in playing.ToArray())
            {
                if (s == null || !s.m_Playing)
                {
                    playing.Remove(s);
                    continue;
                }
                if (s.m_Paused)
                {
                    continue;
                }
                s.m_Time += Time.unscaledDeltaTime * Mathf.Abs(s.pitch);
                float length = s.clip != null ? s.clip.length : 0f;
                if (s.m_Time >= length)
                {
                    if (s.loop && length > 0f)
                    {
                        s.m_Time %= length;
                    }
                    else
                    {
                        s.m_Playing = false;
                        s.m_Time = 0f;
                        playing.Remove(s);
                    }
                }
            }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            m_Time = m_Paused ? m_Time : 0f;
            m_Playing = true;
            m_Paused = false;
            Track(this);
        }

        public void Play(ulong delay)
        {
            Play();
        }

        public void PlayDelayed(float delay)
        {
            Play();
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null)
            {
                m_OneShotUntil = Mathf.Max(m_OneShotUntil, Time.unscaledTime + clip.length);
            }
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
            m_OneShotUntil = 0f;
        }

        public void Pause()
        {
            if (m_Playing)
            {
                m_Paused = true;
            }
        }

        public void UnPause()
        {
            m_Paused = false;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();

        public AudioMixerGroup outputAudioMixerGroup;

        public bool SetFloat(string name, float value)
        {
            m_Params[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Params.TryGetValue(name, out value);
        }

        public bool ClearFloat(string name)
        {
            return m_Params.Remove(name);
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}
