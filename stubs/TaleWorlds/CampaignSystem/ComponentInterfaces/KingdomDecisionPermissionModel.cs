// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract class KingdomDecisionPermissionModel : GameModel
    {
        public abstract bool IsWarDecisionAllowedBetweenKingdoms(Kingdom kingdom1, Kingdom kingdom2, out TextObject reason);
        public abstract bool IsPeaceDecisionAllowedBetweenKingdoms(Kingdom kingdom1, Kingdom kingdom2, out TextObject reason);
        public abstract bool IsPolicyDecisionAllowed(PolicyObject policy);
        public abstract bool IsAnnexationDecisionAllowed(Settlement annexedSettlement);
        public abstract bool IsExpulsionDecisionAllowed(Clan expelledClan);
        public abstract bool IsKingSelectionDecisionAllowed(Kingdom kingdom);
    }
}
