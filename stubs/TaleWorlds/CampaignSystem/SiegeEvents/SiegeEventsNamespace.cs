// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.SiegeEvents
{
    // The module imports this namespace but names no type in it.
    internal static class SiegeEventsNamespace
    {
    }
}
