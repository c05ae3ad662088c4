// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract class SettlementAccessModel : GameModel
    {
        /// <summary>
        /// These enums carry only a few of the game's members; the game has more actions, access
        /// methods, limitation reasons and solutions.
        /// </summary>
        public enum SettlementAction
        {
            RecruitTroops,
            Trade,
            WaitInSettlement
        }

        public enum AccessLevel
        {
            NoAccess,
            LimitedAccess,
            FullAccess
        }

        public enum AccessMethod
        {
            None,
            Direct
        }

        public enum AccessLimitationReason
        {
            None,
            HostileFaction
        }

        public enum LimitedAccessSolution
        {
            None
        }

        public struct AccessDetails
        {
            public AccessLevel AccessLevel;
            public AccessMethod AccessMethod;
            public AccessLimitationReason AccessLimitationReason;
            public LimitedAccessSolution LimitedAccessSolution;
        }

        public abstract bool CanMainHeroAccessLocation(Settlement settlement, string locationId, out bool disableOption, out TextObject disabledText);
        public abstract bool CanMainHeroDoSettlementAction(Settlement settlement, SettlementAction settlementAction, out bool disableOption, out TextObject disabledText);
        public abstract void CanMainHeroEnterDungeon(Settlement settlement, out AccessDetails accessDetails);
        public abstract void CanMainHeroEnterLordsHall(Settlement settlement, out AccessDetails accessDetails);
        public abstract void CanMainHeroEnterSettlement(Settlement settlement, out AccessDetails accessDetails);
        public abstract bool IsRequestMeetingOptionAvailable(Settlement settlement, out bool disableOption, out TextObject disabledText);
    }
}
