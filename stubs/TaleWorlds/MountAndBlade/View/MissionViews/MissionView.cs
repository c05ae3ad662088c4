// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.InputSystem;
using TaleWorlds.MountAndBlade.View.Screens;

namespace TaleWorlds.MountAndBlade.View.MissionViews
{
    public class MissionView : MissionBehavior
    {
        public MissionScreen MissionScreen { get; set; }

        public InputContext Input { get; } = new InputContext();

        public virtual void OnMissionScreenInitialize()
        {
        }

        public virtual void OnMissionScreenFinalize()
        {
        }

        public virtual void OnMissionScreenTick(float dt)
        {
        }
    }
}
