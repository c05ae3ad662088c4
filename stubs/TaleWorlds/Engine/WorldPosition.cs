// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;

namespace TaleWorlds.Engine
{
    public struct WorldPosition
    {
        private readonly Vec3 _position;

        public WorldPosition(Scene scene, Vec3 position)
        {
            Scene = scene;
            _position = position;
        }

        public Scene Scene { get; }

        public Vec2 AsVec2 => _position.AsVec2;

        public Vec3 GetGroundVec3()
        {
            return _position;
        }
    }
}
