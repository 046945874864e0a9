// Stand-in for the Unity engine: a particle emitter's switches (no particles are simulated).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;
        public void Clear() { }
    }
}
