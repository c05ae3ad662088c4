/*
 * Wraps the finance model already in place and forwards every calculation to it, changing only the
 * clan's daily gold change. When the player clan is enlisted under a lord, the player is paid a
 * wage by that lord's party. No wage is paid if the lord belongs to the Free Folk kingdom or to a
 * White Walker clan. The wrapped model must be supplied at construction, since every member reads
 * it with no null check.
 */
using System.Linq;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Workshops;
using TaleWorlds.Localization;

namespace ROT.Models
{
    internal class ROTClanFinanceModel : ClanFinanceModel
    {
        /// <summary>
        /// The model this one wraps; each override either returns its result directly or adds to
        /// it.
        /// </summary>
        private readonly ClanFinanceModel _previousModel;

        public ROTClanFinanceModel(ClanFinanceModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override int PartyGoldLowerThreshold => _previousModel.PartyGoldLowerThreshold;

        public override ExplainedNumber CalculateClanExpenses(Clan clan, bool includeDescriptions = false,
            bool applyWithdrawals = false, bool includeDetails = false)
        {
            return _previousModel.CalculateClanExpenses(clan, includeDescriptions, applyWithdrawals, includeDetails);
        }

        public override ExplainedNumber CalculateClanGoldChange(Clan clan, bool includeDescriptions = false,
            bool applyWithdrawals = false, bool includeDetails = false)
        {
            // The base result already holds all normal income and expenses. The enlistment wage is
            // added on top, so the base model's own lines stay intact.
            var result = _previousModel.CalculateClanGoldChange(clan, includeDescriptions, applyWithdrawals,
                includeDetails);
            
            // IsEnlisted is tested before EnlistedHero is read, so the lord and party are only
            // touched while enlistment is active. Other clans and an unenlisted player get the
            // base result unchanged.
            if (ReferenceEquals(clan, Clan.PlayerClan) && SubModule.EnlistmentBehavior.IsEnlisted)
            {
                if(SubModule.EnlistmentBehavior.EnlistedHero.Clan.Kingdom == ROTKingdoms.FreeFolk)
                {
                    return result;
                }
                if(SubModule.EnlistmentBehavior.EnlistedHero.Clan.IsWhiteWalker())
                {
                    return result;
                }
                // Heroes and companions are joined and de-duplicated, and each one travelling in
                // the main party adds its own wage line. For example, with three such members and
                // a troop wage of 20, the change rises by 60 across three lines.
                foreach (var member in Clan.PlayerClan.Heroes.Concat(Clan.PlayerClan.Companions).Distinct())
                {
                    if (!ReferenceEquals(member.PartyBelongedTo, MobileParty.MainParty)) continue;

                    // The amount is always the main hero's troop wage, not the member's own, and
                    // the line is labelled with the enlisted party's name.
                    result.Add(Hero.MainHero.CharacterObject.TroopWage,
                        new TextObject("{=ROT6XLMpdVS}Wages from {PARTY}")
                            .SetTextVariable("PARTY", SubModule.EnlistmentBehavior.EnlistedParty.Name));
                }
            }

            return result;
        }

        public override ExplainedNumber CalculateClanIncome(Clan clan, bool includeDescriptions = false,
            bool applyWithdrawals = false, bool includeDetails = false)
        {
            return _previousModel.CalculateClanIncome(clan, includeDescriptions, applyWithdrawals, includeDetails);
        }

        public override int CalculateNotableDailyGoldChange(Hero hero, bool applyWithdrawals)
        {
            return _previousModel.CalculateNotableDailyGoldChange(hero, applyWithdrawals);
        }

        public override int CalculateOwnerIncomeFromCaravan(MobileParty caravan)
        {
            return _previousModel.CalculateOwnerIncomeFromCaravan(caravan);
        }

        public override int CalculateOwnerIncomeFromWorkshop(Workshop workshop)
        {
            return _previousModel.CalculateOwnerIncomeFromWorkshop(workshop);
        }

        public override int CalculateTownIncomeFromProjects(Town town)
        {
            return _previousModel.CalculateTownIncomeFromProjects(town);
        }

        public override ExplainedNumber CalculateTownIncomeFromTariffs(Clan clan, Town town,
            bool applyWithdrawals = false)
        {
            return _previousModel.CalculateTownIncomeFromTariffs(clan, town, applyWithdrawals);
        }

        public override int CalculateVillageIncome(Clan clan, Village village, bool applyWithdrawals = false)
        {
            return _previousModel.CalculateVillageIncome(clan, village, applyWithdrawals);
        }

        public override float RevenueSmoothenFraction()
        {
            return _previousModel.RevenueSmoothenFraction();
        }
    }
}
