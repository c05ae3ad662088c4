// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public class MissionState : GameState
    {
        public delegate IEnumerable<MissionBehavior> InitializeMissionBehaviorsDelegate(Mission mission);

        public MissionState(string missionName)
        {
            MissionName = missionName;
        }

        public static MissionState Current { get; private set; }

        public string MissionName { get; }

        public Mission CurrentMission { get; private set; }

        public static Mission OpenNew(string missionName, MissionInitializerRecord rec, InitializeMissionBehaviorsDelegate handler, bool addDefaultMissionBehaviors = true, bool needsMemoryCleanup = true)
        {
            LoadingWindow.EnableGlobalLoadingWindow();
            MissionState state = new MissionState(missionName);
            Mission mission = new Mission(rec, state);
            state.CurrentMission = mission;
            Current = state;
            Mission.Current = mission;
            // This stub prints the mission and scene names to the console, which the game does not
            // do.
            System.Console.WriteLine("[mission] " + missionName + " in scene " + rec.SceneName);
            if (handler != null)
            {
                foreach (MissionBehavior behavior in handler(mission))
                {
                    mission.AddMissionBehavior(behavior);
                }
            }
            if (Module.CurrentModule != null)
            {
                foreach (MBSubModuleBase subModule in Module.CurrentModule.SubModules)
                {
                    subModule.OnMissionBehaviorInitialize(mission);
                }
            }
            GameStateManager.Current?.PushState(state);
            return mission;
        }
    }
}
