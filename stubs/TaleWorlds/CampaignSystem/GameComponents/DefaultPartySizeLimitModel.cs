// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultPartySizeLimitModel : PartySizeLimitModel
    {
        public override int GetAssumedPartySizeForLordParty(Hero leaderHero, IFaction partyMapFaction, Clan actualClan)
        {
            return 0;
        }

        public override ExplainedNumber GetPartyMemberSizeLimit(PartyBase party, bool includeDescriptions = false)
        {
            // The limit is a fixed 100 members for any party, whereas the game's model raises it
            // by clan tier, skills and perks.
            return new ExplainedNumber(100f, includeDescriptions);
        }

        public override ExplainedNumber GetPartyPrisonerSizeLimit(PartyBase party, bool includeDescriptions = false)
        {
            // The limit is a fixed 20 prisoners, whatever the party.
            return new ExplainedNumber(20f, includeDescriptions);
        }

        public override int GetTierPartySizeEffect(int tier)
        {
            return 0;
        }
    }
}
