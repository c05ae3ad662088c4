// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.MountAndBlade.View.MissionViews;

namespace TaleWorlds.MountAndBlade.GauntletUI.Mission
{
    public class MissionGauntletBoundaryCrossingView : MissionView
    {
    }
}
