// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Engine
{
    public class GameEntityComponent
    {
        public GameEntity Owner { get; internal set; }
    }
}
