// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultSettlementLoyaltyModel : GameModel
    {
        private float _lowSecurityLoyaltyEffect = -2f;

        private float _settlementOwnerDifferentCultureLoyaltyEffect = -3f;

        private int _rebellionStartLoyaltyThreshold = 15;

        private int _rebelliousStateStartLoyaltyThreshold = 25;

        public float LowSecurityLoyaltyEffect
        {
            get { return _lowSecurityLoyaltyEffect; }
        }

        public int RebellionStartLoyaltyThreshold
        {
            get { return _rebellionStartLoyaltyThreshold; }
        }

        public int RebelliousStateStartLoyaltyThreshold
        {
            get { return _rebelliousStateStartLoyaltyThreshold; }
        }

        public float SettlementOwnerDifferentCultureLoyaltyEffect
        {
            get { return _settlementOwnerDifferentCultureLoyaltyEffect; }
        }

        // A town's daily loyalty change: low security, an owner of another culture and hunger each cost loyalty.
        public ExplainedNumber CalculateLoyaltyChange(Town town, bool includeDescriptions = false)
        {
            // The game's model weighs many more sources of loyalty change than these three.
            var result = new ExplainedNumber(0f, includeDescriptions);
            if (town.Security < 25f)
            {
                result.Add(LowSecurityLoyaltyEffect, new TextObject("{=!}Low security"));
            }
            if (town.OwnerClan != null && town.OwnerClan.Culture != town.Culture)
            {
                result.Add(SettlementOwnerDifferentCultureLoyaltyEffect, new TextObject("{=!}Owner of another culture"));
            }
            if (town.Settlement.IsStarving)
            {
                result.Add(-1f, new TextObject("{=!}Starvation"));
            }
            return result;
        }
    }
}
