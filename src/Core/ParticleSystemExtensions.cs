// The game's helpers for tweening particles with stand-in objects (Alsanor.Adv5.Core): stop particles, move them to
// the objects that fly in their place, and convert particle positions to world positions.
using System.Collections.Generic;

using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public static class ParticleSystemExtensions
    {
        // Stops the first 'count' particles (all of them for a negative count) and writes them back.
        public static void SetZeroVelocity(this ParticleSystem system, ParticleSystem.Particle[] particles, int count)
        {
            var end = count < 0 ? particles.Length : Mathf.Min(count, particles.Length);
            for (var i = 0; i < end; i++)
            {
                particles[i].velocity = Vector3.zero;
            }
            system.SetParticles(particles, particles.Length);
        }

        // Puts particle i where dummies[i] is and writes the particles back.
        public static void UpdateParticlesPosition(this ParticleSystem system, ParticleSystem.Particle[] particles, List<Transform> dummies)
        {
            for (var i = 0; i < dummies.Count && i < particles.Length; i++)
            {
                particles[i].position = dummies[i].position;
            }
            system.SetParticles(particles, particles.Length);
        }

        // The particle systems here simulate in world space: a particle's position is its world position.
        public static Vector3 GetWorldPositionFromParticlePosition(this ParticleSystem system, Vector3 position)
        {
            return position;
        }
    }
}
