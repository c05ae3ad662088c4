// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.Map
{
    public interface IMapPoint
    {
        TextObject Name { get; }

        Vec2 Position2D { get; }

        IFaction MapFaction { get; }
    }
}
