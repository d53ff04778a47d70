// Stand-in for Unity's particle and animation modules (UnityEngine ParticleSystem, Animator, AnimatorStateInfo, StateMachineBehaviour): play state and parameters kept, nothing simulated or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3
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
            public float remainingLifetime;
        }

        [Serializable]
        internal sealed class MainValues
        {
            public int maxParticles = 1000;
            public float radius = 1f;
        }

        public struct MainModule
        {
            internal MainValues v;
            public int maxParticles { get => v.maxParticles; set => v.maxParticles = value; }
        }

        public struct ShapeModule
        {
            internal MainValues v;
            public float radius { get => v.radius; set => v.radius = value; }
        }

        private readonly MainValues m_Values = new MainValues();
        private Particle[] m_Particles = new Particle[0];
        private bool m_Playing;
        private bool m_Paused;
        private bool m_Emitting;
        private float m_StartTime;

        public MainModule main => new MainModule { v = m_Values };

        public ShapeModule shape => new ShapeModule { v = m_Values };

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

        /// <summary>
        /// Play only sets flags and the start time and never emits, so the system stays empty until
        /// SetParticles fills it, unlike Unity, which spawns particles while playing.
        /// </summary>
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

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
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
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name;
        internal int m_FullPath;

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }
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
        private readonly Dictionary<int, bool> m_Triggers = new Dictionary<int, bool>();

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

        /// <summary>
        /// The trigger is stored in a dictionary that nothing reads or resets, so it fires no
        /// transition, unlike Unity, where a set trigger drives the state machine until a
        /// transition consumes it.
        /// </summary>
        public void SetTrigger(string name) => m_Triggers[StringToHash(name)] = true;

        /// <summary>
        /// Empty in this stub, so no states advance and no StateMachineBehaviour callbacks run,
        /// unlike Unity, which evaluates the controller by deltaTime.
        /// </summary>
        public void Update(float deltaTime)
        {
        }
    }
}
