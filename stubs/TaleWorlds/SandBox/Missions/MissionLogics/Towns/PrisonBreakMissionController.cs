// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace SandBox.Missions.MissionLogics.Towns
{
    public class PrisonBreakMissionController
    {
    }
}
