/*
 * Wraps the party size model and enlarges the member limit of White Walker parties. The amount
 * comes from values held by the campaign behavior for the undead. Other parties and every other
 * call use the previous model unchanged.
 */
using ROT.CampaignBehaviors;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace ROT.Models
{
    internal class ROTPartySizeLimitModel : PartySizeLimitModel
    {
        private readonly PartySizeLimitModel _previousModel;
        /// <summary>
        /// Fetched from the current campaign on first use and cached. It is never cleared, so the
        /// instance read first is kept.
        /// </summary>
        private ROTOthersCampaignBehavior _othersBehavior;

        public ROTPartySizeLimitModel(PartySizeLimitModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override int GetAssumedPartySizeForLordParty(Hero leaderHero, IFaction partyMapFaction, Clan actualClan)
        {
            return _previousModel.GetAssumedPartySizeForLordParty(leaderHero, partyMapFaction, actualClan);
        }

        public override ExplainedNumber GetPartyMemberSizeLimit(PartyBase party, bool includeDescriptions = false)
        {
            var limit = _previousModel.GetPartyMemberSizeLimit(party, includeDescriptions);
            if (party?.MobileParty != null && party.MobileParty.ActualClan.IsWhiteWalker())
            {
                if (_othersBehavior == null)
                {
                    _othersBehavior = Campaign.Current.GetCampaignBehavior<ROTOthersCampaignBehavior>();
                }
                // Every White Walker party gets the behavior's PartySizeBonus, and the party led
                // by the Night King gets a further 250. For example, a base limit of 100 with a
                // bonus of 50 gives 150, or 400 for the Night King's party.
                limit.Add(_othersBehavior.PartySizeBonus, new TextObject("{=ROT0ZW8XhBW}Undead Horde"));
                if (ReferenceEquals(party.LeaderHero, _othersBehavior.NightKing))
                {
                    limit.Add(250, new TextObject("{=ROT0ZW8XhBW}Undead Horde"));
                }
            }
            return limit;
        }

        public override ExplainedNumber GetPartyPrisonerSizeLimit(PartyBase party, bool includeDescriptions = false)
        {
            return _previousModel.GetPartyPrisonerSizeLimit(party, includeDescriptions);
        }

        public override int GetTierPartySizeEffect(int tier)
        {
            return _previousModel.GetTierPartySizeEffect(tier);
        }
    }
}
