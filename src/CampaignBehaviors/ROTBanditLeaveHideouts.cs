using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;

namespace ROT.CampaignBehaviors
{
    /// <summary>
    /// Bandit parties do not all sit in their hideouts: each day a hideout keeps no more bandit
    /// parties than the bandit density model allows inside, and while fewer than the allowed
    /// number roam around it, it keeps only the parties it needs to stay infested. The others
    /// leave and patrol around the hideout.
    /// </summary>
    internal class ROTBanditLeaveHideouts : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickSettlementEvent.AddNonSerializedListener(this, OnDailyTickSettlement);
        }

        private void OnDailyTickSettlement(Settlement settlement)
        {
            if (!settlement.IsHideout)
                return;

            var model = Campaign.Current.Models.BanditDensityModel;
            var inside = settlement.Parties.Where(p => p.IsBandit && !p.IsMainParty && p.MapEvent == null).ToList();
            int roaming = MobileParty.AllBanditParties.Count(p => p.HomeSettlement == settlement && p.CurrentSettlement != settlement);

            int remaining = inside.Count;
            foreach (MobileParty party in inside)
            {
                // A hideout never holds more than its capacity; below it, parties leave only while
                // the surroundings have room for them.
                int keep = roaming < model.NumberOfMaximumBanditPartiesAroundEachHideout
                    ? model.NumberOfMinimumBanditPartiesInAHideoutToInfestIt
                    : model.NumberOfMaximumBanditPartiesInEachHideout;
                if (remaining <= keep)
                    break;

                LeaveSettlementAction.ApplyForParty(party);
                SetPartyAiAction.GetActionForPatrollingAroundSettlement(party, settlement);
                remaining--;
                roaming++;
            }
        }

        public override void SyncData(IDataStore dataStore)
        {
        }
    }
}
