// Stand-in for UnityEngine's ParticleSystem: play and emission state are kept, no particles exist (no engine here).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool emitting = true;

        public bool isPlaying { get; private set; }

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren)) ps.isPlaying = true;
        }

        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren)) ps.isPlaying = false;
        }

        ParticleSystem[] Family(bool withChildren) =>
            withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public bool enableEmission { get => emitting; set => emitting = value; }

        public EmissionModule emission => new EmissionModule(this);

        // A view onto its system, as in Unity: writes go through to the system.
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.emitting; set => system.emitting = value; }
        }
    }
}
