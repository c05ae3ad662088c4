// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultSettlementProsperityModel : GameModel
    {
        public ExplainedNumber CalculateHearthChange(Village village, bool includeDescriptions = false)
        {
            var result = new ExplainedNumber(0f);
            CalculateHearthChangeInternal(village, ref result, includeDescriptions);
            return result;
        }

        private void CalculateHearthChangeInternal(Village village, ref ExplainedNumber result, bool includeDescriptions)
        {
            // Any village gains 1 hearth, and includeDescriptions is ignored, so the result
            // carries no explanation lines.
            result = new ExplainedNumber(village != null ? 1f : 0f);
        }
    }
}
