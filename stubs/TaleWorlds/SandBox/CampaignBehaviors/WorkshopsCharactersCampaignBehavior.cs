// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements.Workshops;
using TaleWorlds.MountAndBlade;

namespace SandBox.CampaignBehaviors
{
    public class WorkshopsCharactersCampaignBehavior : CampaignBehaviorBase
    {
        private readonly Dictionary<Agent, Workshop> _workshopOfAgent = new Dictionary<Agent, Workshop>();

        public override void RegisterEvents()
        {
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        private Workshop FindCurrentWorkshop(Agent agent)
        {
            return agent != null && _workshopOfAgent.TryGetValue(agent, out Workshop workshop) ? workshop : null;
        }
    }
}
