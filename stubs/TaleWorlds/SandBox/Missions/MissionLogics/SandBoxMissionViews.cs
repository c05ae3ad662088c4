// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.GauntletUI.Mission;
using TaleWorlds.MountAndBlade.View.MissionViews;
using TaleWorlds.MountAndBlade.View.MissionViews.Singleplayer;

namespace SandBox.Missions.MissionLogics
{
    public static class SandBoxMissionViews
    {
        /// <summary>
        /// Unlike the game's battle view setup, this stub writes a line to the console and returns
        /// only five order-of-battle and boundary views.
        /// </summary>
        public static MissionView[] OpenBattleMission(Mission mission)
        {
            System.Console.WriteLine("[mission] battle views opened for " + mission?.SceneName);
            return new MissionView[]
            {
                new MissionOrderOfBattleUIHandler(), new MissionBoundaryCrossingView(), new MissionGauntletBoundaryCrossingView(),
                new MissionDeploymentBoundaryMarker(), new MissionBoundaryWallView()
            };
        }
    }
}
