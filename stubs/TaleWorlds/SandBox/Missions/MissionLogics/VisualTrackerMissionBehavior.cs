// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.MountAndBlade;

namespace SandBox.Missions.MissionLogics
{
    public class VisualTrackerMissionBehavior : MissionLogic
    {
    }
}
