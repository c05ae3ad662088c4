// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade.View.MissionViews;
using TaleWorlds.ScreenSystem;

namespace TaleWorlds.MountAndBlade.View.Screens
{
    [GameStateScreen(typeof(MissionState))]
    public class MissionScreen : ScreenBase, IGameStateListener
    {
        public MissionScreen(MissionState missionState)
        {
            MissionState = missionState;
            missionState.RegisterListener(this);
            foreach (MissionView view in MissionViews())
            {
                view.MissionScreen = this;
                view.OnMissionScreenInitialize();
            }
        }

        public MissionState MissionState { get; }

        public Mission Mission => MissionState.CurrentMission;

        protected override void OnFrameTick(float dt)
        {
            base.OnFrameTick(dt);
            foreach (MissionView view in MissionViews())
            {
                view.OnMissionScreenTick(dt);
            }
        }

        private List<MissionView> MissionViews()
        {
            return Mission == null ? new List<MissionView>() : Mission.MissionBehaviors.OfType<MissionView>().ToList();
        }

        void IGameStateListener.OnActivate()
        {
        }

        void IGameStateListener.OnDeactivate()
        {
        }

        void IGameStateListener.OnInitialize()
        {
        }

        void IGameStateListener.OnFinalize()
        {
            foreach (MissionView view in MissionViews())
            {
                view.OnMissionScreenFinalize();
            }
        }
    }
}
