// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Engine
{
    public enum DecalAtlasGroup
    {
        All,
        Battle,
        Town,
        Village,
        Castle,
        Multiplayer,
        Count
    }
}
