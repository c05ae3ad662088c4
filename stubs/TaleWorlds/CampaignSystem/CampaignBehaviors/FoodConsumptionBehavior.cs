// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using static TaleWorlds.Core.SkillEffect;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class FoodConsumptionBehavior : CampaignBehaviorBase
    {
        private int _breedingChecks;

        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickPartyEvent.AddNonSerializedListener(this, CheckAnimalBreeding);
            CampaignEvents.DailyTickPartyEvent.AddNonSerializedListener(this, OnDailyTickParty);
        }

        // Feeding the party is its quartermaster's stewardship.
        private void OnDailyTickParty(MobileParty party)
        {
            Campaign.Current.SkillLevelingManager.OnPartySkillExercised(party, DefaultSkills.Steward, party.MemberRoster.TotalManCount, PerkRole.Quartermaster);
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        private void CheckAnimalBreeding(MobileParty party)
        {
            if (party != null)
            {
                _breedingChecks++;
            }
        }
    }
}
