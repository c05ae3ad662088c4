// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;

namespace TaleWorlds.Engine
{
    public class ParticleSystem : GameEntityComponent
    {
        public ParticleSystem(string name, MatrixFrame localFrame)
        {
            Name = name;
            LocalFrame = localFrame;
        }

        public string Name { get; }

        public MatrixFrame LocalFrame { get; }

        /// <summary>
        /// Nothing is emitted here, unlike the engine's particle system; the stub only keeps the
        /// name and frame.
        /// </summary>
        public static ParticleSystem CreateParticleSystemAttachedToEntity(string systemName, GameEntity parentEntity, ref MatrixFrame boneLocalFrame)
        {
            ParticleSystem particleSystem = new ParticleSystem(systemName, boneLocalFrame);
            parentEntity?.AddComponent(particleSystem);
            return particleSystem;
        }
    }
}
