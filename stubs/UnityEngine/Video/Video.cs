// Stand-in for Unity's video module (UnityEngine.Video VideoPlayer, VideoClip): prepare, play, pause, stop and the clock over the engine's frames, with the player's events; nothing is decoded.
using System;
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public enum VideoRenderMode
    {
        CameraFarPlane = 0,
        CameraNearPlane = 1,
        RenderTexture = 2,
        MaterialOverride = 3,
        APIOnly = 4
    }

    public enum VideoAudioOutputMode
    {
        None = 0,
        AudioSource = 1,
        Direct = 2,
        APIOnly = 3
    }

    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1
    }

    public sealed class VideoClip : Object
    {
        private readonly double m_Length;
        private readonly double m_FrameRate;

        /// <summary>
        /// Width and height are writable fields that start at 1920 by 1080 here, whereas Unity's
        /// VideoClip exposes them as read-only properties taken from the imported clip.
        /// </summary>
        public uint width = 1920;
        public uint height = 1080;

        // Stand-in only: a clip of the given length in seconds.
        public VideoClip(string name, double length, double frameRate = 30.0)
        {
            this.name = name;
            m_Length = Math.Max(0.0, length);
            m_FrameRate = frameRate > 0.0 ? frameRate : 30.0;
        }

        public double length => m_Length;

        public double frameRate => m_FrameRate;
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);

        private static readonly List<VideoPlayer> active = new List<VideoPlayer>();
        private static bool ticking;

        private VideoClip m_Clip;
        private string m_Url = string.Empty;
        private bool m_Prepared;
        private bool m_Preparing;
        private bool m_Playing;
        private bool m_Paused;
        private bool m_StartPending;
        private double m_Time;
        private RenderTexture m_OwnTexture;
        private readonly Dictionary<ushort, AudioSource> m_AudioTargets = new Dictionary<ushort, AudioSource>();
        private readonly Dictionary<ushort, bool> m_AudioEnabled = new Dictionary<ushort, bool>();

        public VideoSource source = VideoSource.VideoClip;
        public bool playOnAwake = true;
        public bool isLooping;
        public float playbackSpeed = 1f;
        public VideoRenderMode renderMode = VideoRenderMode.MaterialOverride;
        public RenderTexture targetTexture;
        public VideoAudioOutputMode audioOutputMode = VideoAudioOutputMode.Direct;
        public bool sendFrameReadyEvents;

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event EventHandler seekCompleted;
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;

        public VideoClip clip
        {
            get => m_Clip;
            set
            {
                if (m_Clip != value)
                {
                    m_Clip = value;
                    Unprepare();
                }
            }
        }

        public bool isPrepared => m_Prepared;

        /// <summary>
        /// A URL source always reports length 0 and frameRate 0 in this stub, while Unity reports
        /// the media's values once prepared; with length 0, every seek clamps to 0 and a playing
        /// URL player stops and fires loopPointReached on its first advancing frame.
        /// </summary>
        public double length => source == VideoSource.VideoClip && m_Clip != null ? m_Clip.length : 0.0;

        public float frameRate => source == VideoSource.VideoClip && m_Clip != null ? (float)m_Clip.frameRate : 0f;

        public double time
        {
            get => m_Time;
            set
            {
                // The seek completes at once here: the time is clamped to the range 0 to length
                // and seekCompleted fires inside the setter, whereas Unity seeks asynchronously
                // and raises seekCompleted on a later frame.
                m_Time = Math.Max(0.0, Math.Min(value, length));
                seekCompleted?.Invoke(this);
            }
        }

        public long frame
        {
            get => (long)Math.Floor(m_Time * frameRate);
            set => time = frameRate > 0f ? value / (double)frameRate : 0.0;
        }

        public Texture texture
        {
            get
            {
                if (!m_Prepared)
                {
                    return null;
                }
                if (renderMode == VideoRenderMode.RenderTexture)
                {
                    return targetTexture;
                }
                if (m_OwnTexture == null)
                {
                    m_OwnTexture = new RenderTexture(m_Clip != null ? (int)m_Clip.width : 16, m_Clip != null ? (int)m_Clip.height : 16, 0);
                }
                return m_OwnTexture;
            }
        }

        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
            // Audio track settings are only stored; unlike Unity, this stub never produces or
            // routes any sound.
            m_AudioEnabled[trackIndex] = enabled;
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
            m_AudioTargets[trackIndex] = source;
        }

        private bool HasSource => source == VideoSource.VideoClip ? m_Clip != null : !string.IsNullOrEmpty(m_Url);

        static VideoPlayer()
        {
            EngineLoop.ResetHandlers += active.Clear;
        }

        private void Unprepare()
        {
            m_Prepared = false;
            m_Preparing = false;
            m_Playing = false;
            m_Paused = false;
            m_StartPending = false;
            m_Time = 0.0;
        }

        // Preparing finishes on the next frame; Play on an unprepared player prepares first, then starts.
        public void Prepare()
        {
            if (m_Prepared || m_Preparing)
            {
                return;
            }
            if (!HasSource)
            {
                errorReceived?.Invoke(this, "VideoPlayer has no clip or url to prepare.");
                return;
            }
            m_Preparing = true;
            Track();
        }

        public void Play()
        {
            if (!HasSource)
            {
                errorReceived?.Invoke(this, "VideoPlayer has no clip or url to play.");
                return;
            }
            if (m_Paused)
            {
                m_Paused = false;
                return;
            }
            if (m_Playing)
            {
                return;
            }
            if (!m_Prepared)
            {
                m_StartPending = true;
                Prepare();
                return;
            }
            Begin();
        }

        private void Begin()
        {
            m_StartPending = false;
            m_Playing = true;
            m_Paused = false;
            Track();
            started?.Invoke(this);
        }

        public void Pause()
        {
            if (!HasSource)
            {
                return;
            }
            if (!m_Prepared)
            {
                Prepare();
            }
            m_Paused = true;
            m_StartPending = false;
        }

        public void Stop()
        {
            Unprepare();
        }

        private void Track()
        {
            if (!active.Contains(this))
            {
                active.Add(this);
            }
            if (!ticking)
            {
                ticking = true;
                EngineLoop.AddTicker(Tick);
            }
        }

        private static void Tick()
        {
            foreach (VideoPlayer v in active.ToArray())
            {
                if (v == null)
                {
                    active.Remove(v);
                    continue;
                }
                v.Advance();
                if (!v.m_Preparing && !v.m_Playing)
                {
                    active.Remove(v);
                }
            }
        }

        private void Advance()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            if (m_Preparing)
            {
                m_Preparing = false;
                m_Prepared = true;
                prepareCompleted?.Invoke(this);
                if (m_StartPending)
                {
                    Begin();
                }
                return;
            }
            if (!m_Playing || m_Paused)
            {
                return;
            }
            double previousFrame = frame;
            m_Time += Time.unscaledDeltaTime * playbackSpeed;
            if (sendFrameReadyEvents && frame != (long)previousFrame)
            {
                frameReady?.Invoke(this, frame);
            }
            double len = length;
            if (m_Time >= len)
            {
                if (isLooping && len > 0.0)
                {
                    m_Time %= len;
                    loopPointReached?.Invoke(this);
                }
                else
                {
                    m_Time = len;
                    m_Playing = false;
                    loopPointReached?.Invoke(this);
                }
            }
        }
    }
}
