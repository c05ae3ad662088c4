// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultSettlementMilitiaModel : SettlementMilitiaModel
    {
        public override ExplainedNumber CalculateMilitiaChange(Settlement settlement, bool includeDescriptions = false)
        {
            // Militia never grows or shrinks in this stub, and no militia spawns after a siege.
            return new ExplainedNumber(0f, includeDescriptions);
        }

        public override float CalculateEliteMilitiaSpawnChance(Settlement settlement)
        {
            return 0;
        }

        public override int MilitiaToSpawnAfterSiege(Town town)
        {
            return 0;
        }

        public override void CalculateMilitiaSpawnRate(Settlement settlement, out float meleeTroopRate, out float rangedTroopRate)
        {
            meleeTroopRate = 0;
            rangedTroopRate = 0;
        }
    }
}
