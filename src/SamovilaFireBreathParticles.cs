using UnityEngine;

/// <summary>
/// Destroys fire-breath particles that drift farther than MaxDistance from this object.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class SamovilaFireBreathParticles : dorvino.code.engine.DorvinoBehaviour
{
    [HideInInspector]
    public float MaxDistance;
    public float m_Drift = 0.01f;
    private ParticleSystem m_System;
    private ParticleSystem.Particle[] m_Particles;

    /// <summary>
    /// Runs in LateUpdate, after the particle system has moved its particles for the frame.
    /// </summary>
    void LateUpdate()
    {
        InitializeIfNeeded();

        // GetParticles is allocation free because we reuse the m_Particles buffer between updates
        int numParticlesAlive = m_System.GetParticles(m_Particles);

        // Change only the particles that are alive
        for (int i = 0; i < numParticlesAlive; i++)
        {
            // The distance is measured in 2D, so any gap along z is ignored.
            if(Vector2.Distance(m_Particles[i].position, transform.position) > MaxDistance)
            {
                // Setting the remaining lifetime to zero makes the system drop the particle on its
                // next update.
                m_Particles[i].remainingLifetime = 0;
            }
        }

        // Apply the particle changes to the particle system
        m_System.SetParticles(m_Particles, numParticlesAlive);
    }

    void InitializeIfNeeded()
    {
        if (m_System == null)
            m_System = GetComponent<ParticleSystem>();

        // The buffer grows whenever maxParticles goes up, so GetParticles never returns fewer
        // particles than are alive.
        if (m_Particles == null || m_Particles.Length < m_System.main.maxParticles)
            m_Particles = new ParticleSystem.Particle[m_System.main.maxParticles];
    }
}
