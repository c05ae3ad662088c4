// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace NetworkMessages.FromClient
{
    public sealed class SelectAllFormations
    {
    }
}
