// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultSettlementAccessModel : SettlementAccessModel
    {
        public override bool CanMainHeroAccessLocation(Settlement settlement, string locationId, out bool disableOption, out TextObject disabledText)
        {
            disableOption = false;
            disabledText = default;
            return true;
        }

        public override bool CanMainHeroDoSettlementAction(Settlement settlement, SettlementAction settlementAction, out bool disableOption, out TextObject disabledText)
        {
            disableOption = false;
            disabledText = default;
            return true;
        }

        public override void CanMainHeroEnterDungeon(Settlement settlement, out AccessDetails accessDetails)
        {
            // The main hero always gets full access here, whereas the game's model limits entry by
            // war, crime rating and the settlement's owner.
            accessDetails = new AccessDetails { AccessLevel = AccessLevel.FullAccess };
        }

        public override void CanMainHeroEnterLordsHall(Settlement settlement, out AccessDetails accessDetails)
        {
            accessDetails = new AccessDetails { AccessLevel = AccessLevel.FullAccess };
        }

        public override void CanMainHeroEnterSettlement(Settlement settlement, out AccessDetails accessDetails)
        {
            accessDetails = new AccessDetails { AccessLevel = AccessLevel.FullAccess };
        }

        public override bool IsRequestMeetingOptionAvailable(Settlement settlement, out bool disableOption, out TextObject disabledText)
        {
            disableOption = false;
            disabledText = default;
            // The option to request a meeting is never offered in this stub.
            return false;
        }
    }
}
