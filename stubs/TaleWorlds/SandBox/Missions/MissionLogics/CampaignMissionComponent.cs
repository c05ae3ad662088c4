// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.MountAndBlade;

namespace SandBox.Missions.MissionLogics
{
    public class CampaignMissionComponent : MissionLogic, ICampaignMission
    {
        public CampaignMissionComponent(Location location = null)
        {
            Location = location;
        }

        public Location Location { get; private set; }

        public override void OnBehaviorInitialize()
        {
            base.OnBehaviorInitialize();
            if (Location == null)
            {
                Location = Mission.GetMissionBehavior<MissionAgentHandler>()?.Location;
            }
            CampaignMission.Current = this;
        }

        protected internal override void OnEndMission()
        {
            base.OnEndMission();
            if (CampaignMission.Current == this)
            {
                CampaignMission.Current = null;
            }
        }
    }
}
