/*
 * Prints figures that the campaign's game models compute, taken from Campaign.Current.Models, for
 * a party, a settlement, a hero or a faction. Each method writes indented lines to the console and
 * needs a running campaign. A section appears only where it applies, such as loyalty only for
 * towns, hearths only for villages, and diplomacy only for kingdoms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Localization;

namespace Launcher
{
    // More figures show prints: what the other game models compute for a party, a settlement, a
    // hero or a faction.
    public partial class Verbs
    {
        private static void PartyFigures(MobileParty party)
        {
            GameModels models = Campaign.Current.Models;
            // With no effective scout the name prints empty; the food figures take no party, so
            // they are the same for every party.
            Console.WriteLine("  strength: " + party.GetTotalStrengthWithFollowers() + (party.IsDisorganized ? ", disorganized" : "") + ", scout " + party.EffectiveScout?.Name
                + ", buys food for " + models.PartyFoodBuyingModel.MinimumDaysFoodToLastWhileBuyingFoodFromTown + " days in towns, " + models.PartyFoodBuyingModel.MinimumDaysFoodToLastWhileBuyingFoodFromVillage + " in villages");
            if (party.Army != null)
            {
                Console.WriteLine("  army of " + party.Army.LeaderParty.Name + ": " + string.Join(", ", party.Army.Parties.Select(p => p.Name.ToString())));
            }

            // Hero members are skipped; each upgradeable troop lists every upgrade target and
            // marks the ones this party can't reach now as not possible.
            foreach (TroopRosterElement troop in party.MemberRoster.Where(e => !e.Character.IsHero && models.PartyTroopUpgradeModel.IsTroopUpgradeable(party.Party, e.Character)))
            {
                Console.WriteLine("  upgrade " + troop.Character.Name + ": " + string.Join(", ", troop.Character.UpgradeTargets.Select(t => t.Name + (models.PartyTroopUpgradeModel.CanPartyUpgradeTroopToTarget(party.Party, troop.Character, t) ? "" : " (not possible)"))));
            }

            foreach (TroopRosterElement prisoner in party.PrisonRoster.Where(e => !e.Character.IsHero))
            {
                // The conformity figure comes from the recruitability check and is printed either
                // way; the recruitable count is asked for only when that check passes.
                bool recruitable = models.PrisonerRecruitmentCalculationModel.IsPrisonerRecruitable(party.Party, prisoner.Character, out int conformity);
                Console.WriteLine("  prisoner " + prisoner.Character.Name + " x" + prisoner.Number + ": " + (recruitable ? models.PrisonerRecruitmentCalculationModel.CalculateRecruitableNumber(party.Party, prisoner.Character) + " recruitable" : "not recruitable") + ", conformity needed " + conformity);
            }
        }

        private static void SettlementFigures(Settlement settlement)
        {
            GameModels models = Campaign.Current.Models;
            if (settlement.Town != null)
            {
                DefaultSettlementLoyaltyModel loyalty = models.SettlementLoyaltyModel;
                // The daily change is the model's ResultNumber; the bracket shows the model's
                // fixed effects and the two thresholds for comparison with the current loyalty.
                Console.WriteLine("  loyalty: " + settlement.Town.Loyalty + ", daily change " + loyalty.CalculateLoyaltyChange(settlement.Town).ResultNumber + (settlement.Town.InRebelliousState ? ", rebellious" : "") + (settlement.IsStarving ? ", starving" : "")
                    + " (low security " + loyalty.LowSecurityLoyaltyEffect + ", owner of another culture " + loyalty.SettlementOwnerDifferentCultureLoyaltyEffect
                    + ", rebellious at " + loyalty.RebelliousStateStartLoyaltyThreshold + ", rebels below " + loyalty.RebellionStartLoyaltyThreshold + ")");
            }

            if (settlement.Village != null)
            {
                Console.WriteLine("  hearths: " + settlement.Village.Hearth + ", daily change " + models.SettlementProsperityModel.CalculateHearthChange(settlement.Village).ResultNumber);
            }
        }

        private static void HeroFigures(Hero hero)
        {
            AgeModel ages = Campaign.Current.Models.AgeModel;
            // The comparison uses >=, so a hero exactly at BecomeOldAge is marked old.
            Console.WriteLine("  comes of age at " + ages.HeroComesOfAge + ", old from " + ages.BecomeOldAge + (hero.Age >= ages.BecomeOldAge ? " (old)" : ""));
        }

        private static void FactionFigures(IFaction faction)
        {
            GameModels models = Campaign.Current.Models;
            if (faction is Clan clan)
            {
                Console.WriteLine("  daily gold change: " + models.ClanFinanceModel.CalculateClanGoldChange(clan).ResultNumber);
                // Kingdom creation is checked only for the player's clan; each explanation is
                // appended after the yes or no, behind a semicolon.
                if (clan == Clan.PlayerClan)
                {
                    bool possible = models.KingdomCreationModel.IsPlayerKingdomCreationPossible(out List<TextObject> explanations);
                    Console.WriteLine("  may create a kingdom: " + (possible ? "yes" : "no") + string.Concat(explanations.Select(e => "; " + e)));
                }
            }

            if (faction is Kingdom kingdom)
            {
                var barredWars = new List<string>();
                var barredPeace = new List<string>();
                // Each other kingdom is checked for barred war proposals, and only kingdoms
                // already at war for barred peace; reason is reused by the second check.
                foreach (Kingdom other in Kingdom.All.Where(k => k != kingdom))
                {
                    if (!models.KingdomDecisionPermissionModel.IsWarDecisionAllowedBetweenKingdoms(kingdom, other, out TextObject reason))
                    {
                        barredWars.Add(other.Name + (TextObject.IsNullOrEmpty(reason) ? "" : " (" + reason + ")"));
                    }

                    if (kingdom.IsAtWarWith(other) && !models.KingdomDecisionPermissionModel.IsPeaceDecisionAllowedBetweenKingdoms(kingdom, other, out reason))
                    {
                        barredPeace.Add(other.Name + (TextObject.IsNullOrEmpty(reason) ? "" : " (" + reason + ")"));
                    }
                }

                Console.WriteLine("  no war may be proposed on: " + string.Join(", ", barredWars));
                Console.WriteLine("  no peace may be proposed with: " + string.Join(", ", barredPeace));
                // War scores are computed only against kingdoms at war with this one, from the
                // ruling clan's view.
                foreach (Kingdom enemy in kingdom.FactionsAtWarWith.OfType<Kingdom>())
                {
                    float score = models.DiplomacyModel.GetScoreOfWar(kingdom, enemy, kingdom.RulingClan, out TextObject warReason);
                    Console.WriteLine("  war on " + enemy.Name + ": score " + score + (TextObject.IsNullOrEmpty(warReason) ? "" : " (" + warReason + ")"));
                }
            }
        }
    }
}
