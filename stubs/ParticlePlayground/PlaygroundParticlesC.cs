// Stand-in for Particle Playground's particle system component (ParticlePlayground.PlaygroundParticlesC): the game
// only moves and shows it as a component; no particles are simulated or drawn.
using UnityEngine;

namespace ParticlePlayground
{
    public class PlaygroundParticlesC : MonoBehaviour
    {
    }
}
