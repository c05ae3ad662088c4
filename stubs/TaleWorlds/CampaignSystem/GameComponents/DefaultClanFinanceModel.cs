// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements.Workshops;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    /// <summary>
    /// Every income, expense and gold change is zero here, whereas the game's model computes them
    /// from the clan's fiefs, parties, workshops and wages.
    /// </summary>
    public class DefaultClanFinanceModel : ClanFinanceModel
    {
        public override int PartyGoldLowerThreshold => 0;

        public override ExplainedNumber CalculateClanExpenses(Clan clan, bool includeDescriptions = false, bool applyWithdrawals = false, bool includeDetails = false)
        {
            return new ExplainedNumber(0f, includeDescriptions);
        }

        public override ExplainedNumber CalculateClanGoldChange(Clan clan, bool includeDescriptions = false, bool applyWithdrawals = false, bool includeDetails = false)
        {
            return new ExplainedNumber(0f, includeDescriptions);
        }

        public override ExplainedNumber CalculateClanIncome(Clan clan, bool includeDescriptions = false, bool applyWithdrawals = false, bool includeDetails = false)
        {
            return new ExplainedNumber(0f, includeDescriptions);
        }

        public override int CalculateNotableDailyGoldChange(Hero hero, bool applyWithdrawals)
        {
            return 0;
        }

        public override int CalculateOwnerIncomeFromCaravan(MobileParty caravan)
        {
            return 0;
        }

        public override int CalculateOwnerIncomeFromWorkshop(Workshop workshop)
        {
            return 0;
        }

        public override int CalculateTownIncomeFromProjects(Town town)
        {
            return 0;
        }

        public override ExplainedNumber CalculateTownIncomeFromTariffs(Clan clan, Town town, bool applyWithdrawals = false)
        {
            return new ExplainedNumber(0f, false);
        }

        public override int CalculateVillageIncome(Clan clan, Village village, bool applyWithdrawals = false)
        {
            return 0;
        }

        public override float RevenueSmoothenFraction()
        {
            return 0;
        }
    }
}
