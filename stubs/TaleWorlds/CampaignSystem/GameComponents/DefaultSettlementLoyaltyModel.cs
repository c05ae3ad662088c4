// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;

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
    }
}
