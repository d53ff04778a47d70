// Stand-in for Unity's particle and animation modules (UnityEngine ParticleSystem, Animator, AnimatorStateInfo, StateMachineBehaviour, RuntimeAnimatorController): play state and parameters kept, nothing simulated or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1,
        Custom = 2
    }

    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3
    }

    public enum ParticleSystemShapeType
    {
        Sphere = 0,
        Hemisphere = 2,
        Cone = 4,
        Box = 5,
        Mesh = 6,
        Circle = 10,
        Edge = 12,
        Rectangle = 18
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constant;
            public float constantMin;
            public float constantMax;
            public float curveMultiplier;
            public AnimationCurve curve;

            public MinMaxCurve(float constant)
            {
                mode = ParticleSystemCurveMode.Constant;
                this.constant = constant;
                constantMin = constant;
                constantMax = constant;
                curveMultiplier = 1f;
                curve = null;
            }

            public MinMaxCurve(float min, float max)
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constant = max;
                constantMin = min;
                constantMax = max;
                curveMultiplier = 1f;
                curve = null;
            }

            public float Evaluate(float time)
            {
                return Evaluate(time, 1f);
            }

            public float Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.TwoConstants:
                        return Mathf.Lerp(constantMin, constantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve:
                    case ParticleSystemCurveMode.TwoCurves:
                        return curve != null ? curve.Evaluate(time) * curveMultiplier : 0f;
                    default:
                        return constant;
                }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public Color colorMin;
            public Color colorMax;

            public MinMaxGradient(Color color)
            {
                this.color = color;
                colorMin = color;
                colorMax = color;
            }

            public MinMaxGradient(Color min, Color max)
            {
                color = max;
                colorMin = min;
                colorMax = max;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public float remainingLifetime;
            public float startLifetime;
            public float rotation;
            public float startSize;
            public Color32 startColor;
            public uint randomSeed;
        }

        [Serializable]
        internal sealed class MainValues
        {
            public float duration = 5f;
            public bool loop = true;
            public bool playOnAwake = true;
            public int maxParticles = 1000;
            public float simulationSpeed = 1f;
            public MinMaxCurve startDelay = 0f;
            public MinMaxCurve startLifetime = 5f;
            public MinMaxCurve startSpeed = 5f;
            public MinMaxCurve startSize = 1f;
            public MinMaxCurve startRotation = 0f;
            public MinMaxCurve gravityModifier = 0f;
            public MinMaxGradient startColor = Color.white;
            public ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = 10f;
            public MinMaxCurve rateOverDistance = 0f;
            public bool shapeEnabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float radius = 1f;
            public float angle = 25f;
            public float arc = 360f;
            public Vector3 shapePosition;
            public Vector3 shapeScale = Vector3.one;
        }

        public struct MainModule
        {
            internal MainValues v;

            public float duration { get => v.duration; set => v.duration = value; }
            public bool loop { get => v.loop; set => v.loop = value; }
            public bool playOnAwake { get => v.playOnAwake; set => v.playOnAwake = value; }
            public int maxParticles { get => v.maxParticles; set => v.maxParticles = value; }
            public float simulationSpeed { get => v.simulationSpeed; set => v.simulationSpeed = value; }
            public MinMaxCurve startDelay { get => v.startDelay; set => v.startDelay = value; }
            public MinMaxCurve startLifetime { get => v.startLifetime; set => v.startLifetime = value; }
            public MinMaxCurve startSpeed { get => v.startSpeed; set => v.startSpeed = value; }
            public MinMaxCurve startSize { get => v.startSize; set => v.startSize = value; }
            public MinMaxCurve startRotation { get => v.startRotation; set => v.startRotation = value; }
            public MinMaxCurve gravityModifier { get => v.gravityModifier; set => v.gravityModifier = value; }
            public MinMaxGradient startColor { get => v.startColor; set => v.startColor = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => v.simulationSpace; set => v.simulationSpace = value; }
        }

        public struct EmissionModule
        {
            internal MainValues v;

            public bool enabled { get => v.emissionEnabled; set => v.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => v.rateOverTime; set => v.rateOverTime = value; }
            public float rateOverTimeMultiplier
            {
                get => v.rateOverTime.constant;
                set
                {
                    MinMaxCurve c = v.rateOverTime;
                    c.constant = value;
                    c.constantMax = value;
                    v.rateOverTime = c;
                }
            }

            public MinMaxCurve rateOverDistance { get => v.rateOverDistance; set => v.rateOverDistance = value; }
        }

        public struct ShapeModule
        {
            internal MainValues v;

            public bool enabled { get => v.shapeEnabled; set => v.shapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => v.shapeType; set => v.shapeType = value; }
            public float radius { get => v.radius; set => v.radius = value; }
            public float angle { get => v.angle; set => v.angle = value; }
            public float arc { get => v.arc; set => v.arc = value; }
            public Vector3 position { get => v.shapePosition; set => v.shapePosition = value; }
            public Vector3 scale { get => v.shapeScale; set => v.shapeScale = value; }
        }

        private readonly MainValues m_Values = new MainValues();
        private Particle[] m_Particles = new Particle[0];
        private bool m_Playing;
        private bool m_Paused;
        private bool m_Emitting;
        private float m_StartTime;

        public MainModule main => new MainModule { v = m_Values };

        public EmissionModule emission => new EmissionModule { v = m_Values };

        public ShapeModule shape => new ShapeModule { v = m_Values };

        public bool isPlaying
        {
            get
            {
                if (m_Playing && !m_Values.loop && !m_Paused && Time.time - m_StartTime >= m_Values.duration + m_Values.startLifetime.constantMax && m_Particles.Length == 0)
                {
                    m_Playing = false;
                    m_Emitting = false;
                }
                return m_Playing;
            }
        }

        public bool isEmitting => isPlaying && m_Emitting;

        public bool isStopped => !isPlaying && !m_Paused;

        public bool isPaused => m_Paused;

        public int particleCount => m_Particles.Length;

        public float time
        {
            get => m_Playing ? Mathf.Repeat(Time.time - m_StartTime, Mathf.Max(m_Values.duration, 0.0001f)) : 0f;
            set => m_StartTime = Time.time - value;
        }

        public bool useAutoRandomSeed = true;
        public uint randomSeed;

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren)
            {
                return new[] { this };
            }
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (!ps.m_Paused)
                {
                    ps.m_StartTime = Time.time;
                }
                ps.m_Playing = true;
                ps.m_Paused = false;
                ps.m_Emitting = true;
            }
        }

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Paused = true;
                ps.m_Playing = false;
            }
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren)
        {
            Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Playing = false;
                ps.m_Paused = false;
                ps.m_Emitting = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    ps.m_Particles = new Particle[0];
                }
            }
        }

        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Particles = new Particle[0];
            }
        }

        public bool IsAlive()
        {
            return IsAlive(true);
        }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.isPlaying || ps.m_Particles.Length > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public void Emit(int count)
        {
            int n = Mathf.Min(count, m_Values.maxParticles - m_Particles.Length);
            if (n <= 0)
            {
                return;
            }
            Particle[] more = new Particle[m_Particles.Length + n];
            Array.Copy(m_Particles, more, m_Particles.Length);
            for (int i = m_Particles.Length; i < more.Length; i++)
            {
                more[i].position = m_Values.simulationSpace == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero;
                more[i].startLifetime = m_Values.startLifetime.constant;
                more[i].remainingLifetime = m_Values.startLifetime.constant;
                more[i].startSize = m_Values.startSize.constant;
                more[i].startColor = m_Values.startColor.color;
            }
            m_Particles = more;
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Mathf.Min(particles.Length, m_Particles.Length);
            Array.Copy(m_Particles, particles, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            List<Particle> alive = new List<Particle>();
            for (int i = 0; i < Mathf.Min(size, particles.Length); i++)
            {
                if (particles[i].remainingLifetime > 0f)
                {
                    alive.Add(particles[i]);
                }
            }
            m_Particles = alive.ToArray();
        }

        public void SetParticles(Particle[] particles)
        {
            SetParticles(particles, particles.Length);
        }

        public void Simulate(float t)
        {
            Simulate(t, true, true);
        }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_StartTime = Time.time - t;
                ps.m_Paused = true;
            }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public class AnimationClip : Object
    {
        public float length;
        public float frameRate = 60f;
        public bool legacy;

        public bool isLooping => false;
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name;
        internal int m_FullPath;
        internal float m_Length;
        internal float m_NormalizedTime;
        internal float m_Speed;
        internal bool m_Loop;
        internal int m_Tag;

        public int fullPathHash => m_FullPath;
        public int shortNameHash => m_Name;
        public int nameHash => m_FullPath;
        public int tagHash => m_Tag;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public float speedMultiplier => 1f;
        public bool loop => m_Loop;

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }

        public bool IsTag(string tag)
        {
            return Animator.StringToHash(tag) == m_Tag;
        }
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, bool> m_Triggers = new Dictionary<int, bool>();
        private readonly Dictionary<int, string> m_StateNames = new Dictionary<int, string>();
        private int m_State;
        private float m_StateStart;

        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public bool applyRootMotion;
        public AnimatorCullingMode cullingMode;
        public AnimatorUpdateMode updateMode;
        public bool keepAnimatorControllerStateOnDisable;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name ?? string.Empty)
                {
                    h = (h ^ c) * 16777619;
                }
                return h;
            }
        }

        public bool isInitialized => runtimeAnimatorController != null;

        public int layerCount => 1;

        public bool hasBoundPlayables => runtimeAnimatorController != null;

        public void SetFloat(string name, float value) => m_Floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id)
        {
            float v;
            return m_Floats.TryGetValue(id, out v) ? v : 0f;
        }

        public void SetInteger(string name, int value) => m_Ints[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_Ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id)
        {
            int v;
            return m_Ints.TryGetValue(id, out v) ? v : 0;
        }

        public void SetBool(string name, bool value) => m_Bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id)
        {
            bool v;
            return m_Bools.TryGetValue(id, out v) && v;
        }

        public void SetTrigger(string name) => m_Triggers[StringToHash(name)] = true;
        public void SetTrigger(int id) => m_Triggers[id] = true;
        public void ResetTrigger(string name) => m_Triggers.Remove(StringToHash(name));
        public void ResetTrigger(int id) => m_Triggers.Remove(id);

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            int hash = StringToHash(stateName);
            m_StateNames[hash] = stateName;
            Play(hash, layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            m_State = stateNameHash;
            m_StateStart = Time.time - (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * StateLength());
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            Play(stateName);
        }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration)
        {
            Play(stateName);
        }

        private float StateLength()
        {
            string name;
            if (runtimeAnimatorController != null && m_StateNames.TryGetValue(m_State, out name))
            {
                foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
                {
                    if (clip != null && clip.name == name)
                    {
                        return clip.length;
                    }
                }
            }
            return 1f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_Name = m_State;
            info.m_FullPath = m_State;
            info.m_Length = StateLength();
            info.m_Speed = speed;
            info.m_NormalizedTime = info.m_Length > 0f ? (Time.time - m_StateStart) * speed / info.m_Length : 0f;
            return info;
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public void Rebind()
        {
            m_Floats.Clear();
            m_Ints.Clear();
            m_Bools.Clear();
            m_Triggers.Clear();
            m_State = 0;
        }

        public void Update(float deltaTime)
        {
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            return null;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            return new T[0];
        }
    }
}
