/*
 * Wraps the previous garrison model, or a new DefaultSettlementGarrisonModel when none was given,
 * and changes garrison behavior for White Walker clans. Their settlements show no garrison change.
 * Their parties leave part of their troops in a garrison but never take any out. Auto-recruitment
 * and all non-White Walker cases are forwarded.
 */
using ROT;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.TwoDimension;

namespace ROT.Models
{
    internal class ROTSettlementGarrisonModel : SettlementGarrisonModel
    {
        private readonly SettlementGarrisonModel _previousModel;

        public ROTSettlementGarrisonModel(SettlementGarrisonModel previousModel)
        {
            _previousModel = previousModel;
            if(_previousModel == null) _previousModel = new DefaultSettlementGarrisonModel();
        }

        public override ExplainedNumber CalculateGarrisonChange(Settlement settlement, bool includeDescriptions = false)
        {
            // This only matches when the settlement's map faction is the clan itself rather than a
            // kingdom.
            if (settlement.MapFaction is Clan clan
                && clan.IsWhiteWalker())
            {
                //Hide White Walkers spawning in garrisons/retinues
                return default(ExplainedNumber);
            }

            return _previousModel.CalculateGarrisonChange(settlement, includeDescriptions);
        }

        public override ExplainedNumber CalculateGarrisonChangeAutoRecruitment(Settlement settlement,
            bool includeDescriptions = false)
        {
            return _previousModel.CalculateGarrisonChangeAutoRecruitment(settlement, includeDescriptions);
        }

        public override int FindNumberOfTroopsToLeaveToGarrison(MobileParty mobileParty, Settlement settlement)
        {
            // If the town or its garrison party is missing, a White Walker party falls through to
            // the previous model.
            if (mobileParty.ActualClan.IsWhiteWalker() && settlement.Town
                ?.GarrisonParty?.Party != null)
            {
                // The party leaves a quarter of its men, capped by the garrison's free room, and
                // the cast drops fractions. For example, 200 men give 50, but a garrison with a
                // limit of 100 at ratio 0.8 has room for 20, so 20 are left. 30 men give 7. A null
                // roster gives 0.
                return (int)Mathf.Min(mobileParty.MemberRoster?.TotalManCount / 4f ?? 0
                    , settlement.Town.GarrisonParty.Party.PartySizeLimit
                      * (1f - settlement.Town.GarrisonParty.PartySizeRatio));
            }

            return _previousModel.FindNumberOfTroopsToLeaveToGarrison(mobileParty, settlement);
        }

        public override int FindNumberOfTroopsToTakeFromGarrison(MobileParty mobileParty, Settlement settlement,
            float idealGarrisonStrengthPerWalledCenter = 0)
        {
            // White Walker parties are never told to draw troops from a garrison, so troops they
            // leave stay there.
            if (mobileParty.ActualClan.IsWhiteWalker())
            {
                return 0;
            }

            return _previousModel.FindNumberOfTroopsToTakeFromGarrison(mobileParty, settlement,
                idealGarrisonStrengthPerWalledCenter);
        }
    }
}
