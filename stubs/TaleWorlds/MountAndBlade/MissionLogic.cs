// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    public abstract class MissionLogic : MissionBehavior
    {
        public override MissionBehaviorType BehaviorType => MissionBehaviorType.Logic;

        public virtual InquiryData OnEndMissionRequest(out bool canLeave)
        {
            canLeave = true;
            return null;
        }
    }
}
