/*
 * Wraps the previous settlement access model and adds restrictions for two player states: being
 * enlisted, and the player clan being a White Walker clan. Dungeon, lords' hall and location
 * access are forwarded unchanged.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using ROT.Misc;

namespace ROT.Models
{
    internal class ROTSettlementAccessModel : SettlementAccessModel
    {
        private readonly SettlementAccessModel _previousModel;

        public ROTSettlementAccessModel(SettlementAccessModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override bool CanMainHeroAccessLocation(Settlement settlement, string locationId, out bool disableOption, out TextObject disabledText)
        {
            return _previousModel.CanMainHeroAccessLocation(settlement, locationId, out disableOption, out disabledText);
        }

        public override bool CanMainHeroDoSettlementAction(Settlement settlement,
            SettlementAction settlementAction, out bool disableOption, out TextObject disabledText)
        {
            // The previous model runs first so that the out parameters always hold its values. The
            // enlistment rule below can only turn a true result into false, and it leaves
            // disableOption and disabledText as the previous model set them.
            bool result = _previousModel.CanMainHeroDoSettlementAction(settlement, settlementAction, out disableOption,
                out disabledText);

            // While a hero is enlisted, waiting in a settlement and recruiting troops are refused.
            // Every other action keeps the previous model's answer.
            if (SubModule.EnlistmentBehavior.EnlistedHero != null)
            {
                if (settlementAction == SettlementAction.WaitInSettlement
                    || settlementAction == SettlementAction.RecruitTroops)
                {
                    result = false;
                }
            }

            return result;
        }

        public override void CanMainHeroEnterDungeon(Settlement settlement, out AccessDetails accessDetails)
        {
            _previousModel.CanMainHeroEnterDungeon(settlement, out accessDetails);
        }

        public override void CanMainHeroEnterLordsHall(Settlement settlement, out AccessDetails accessDetails)
        {
            _previousModel.CanMainHeroEnterLordsHall(settlement, out accessDetails);
        }

        public override void CanMainHeroEnterSettlement(Settlement settlement, out AccessDetails accessDetails)
        {
            // A White Walker player clan gets no access to any settlement whose map faction is at
            // war with it, with the hostile faction reason. The previous model is not consulted in
            // that case. Settlements not at war fall through to it.
            if (Clan.PlayerClan.IsWhiteWalker() && FactionManager.IsAtWarAgainstFaction(settlement.MapFaction, Clan.PlayerClan))
            {
                accessDetails = new AccessDetails
                {
                    LimitedAccessSolution = LimitedAccessSolution.None,
                    AccessLevel = AccessLevel.NoAccess,
                    AccessMethod = AccessMethod.None,
                    AccessLimitationReason = AccessLimitationReason.HostileFaction
                };
                return;
            }

            _previousModel.CanMainHeroEnterSettlement(settlement, out accessDetails);
        }

        public override bool IsRequestMeetingOptionAvailable(Settlement settlement, out bool disableOption, out TextObject disabledText)
        {
            // For a White Walker player clan, the meeting option is shown disabled with empty text
            // in every settlement, whether or not the two sides are at war.
            if (Clan.PlayerClan.IsWhiteWalker())
            {
                disableOption = true;
                disabledText = TextObject.Empty;
                return false;
            }
            return _previousModel.IsRequestMeetingOptionAvailable(settlement, out disableOption, out disabledText);
        }
    }
}
