// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class RecruitmentCampaignBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);
            CampaignEvents.DailyTickSettlementEvent.AddNonSerializedListener(this, OnDailyTickSettlement);
        }

        // Each day a notable's empty volunteer slots fill with the settlement culture's basic troop.
        private void OnDailyTickSettlement(Settlement settlement)
        {
            foreach (Hero notable in settlement.Notables)
            {
                for (int i = 0; i < notable.VolunteerTypes.Length; i++)
                {
                    // Every empty slot is filled on every daily tick in this stub, with no chance
                    // roll; in the game, volunteer slots fill only by chance over time.
                    notable.VolunteerTypes[i] = notable.VolunteerTypes[i] ?? settlement.Culture?.BasicTroop;
                }
            }
        }

        // The party's leader recruits every volunteer the settlement's notables offer.
        public void RecruitVolunteers(MobileParty party, Settlement settlement)
        {
            foreach (Hero notable in settlement.Notables)
            {
                for (int i = 0; i < notable.VolunteerTypes.Length; i++)
                {
                    CharacterObject troop = notable.VolunteerTypes[i];
                    if (troop != null)
                    {
                        notable.VolunteerTypes[i] = null;
                        party.MemberRoster.AddToCounts(troop, 1);
                        CampaignEventDispatcher.Instance.OnTroopRecruited(party.LeaderHero, settlement, notable, troop, 1);
                    }
                }
            }
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        private void OnSessionLaunched(CampaignGameStarter starter)
        {
            starter.AddGameMenuOption("town_backstreet", "recruit_mercenaries", "{=!}Recruit mercenaries.", buy_mercenaries_condition, args => { });
        }

        private bool buy_mercenaries_condition(MenuCallbackArgs args)
        {
            return args.MenuContext != null;
        }
    }
}
