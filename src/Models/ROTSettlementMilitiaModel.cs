/*
 * Adds settlement-specific militia bonuses to the previous militia model's results, chosen by the
 * settlement's string id. Three settlements form a top tier with a +10 militia change labelled
 * City Watch and an elite spawn chance forced to 1. A second list gets +5 labelled Base and +0.2
 * elite chance. Post-siege militia and spawn rates are forwarded.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Localization;

namespace ROT.Models
{
    internal class ROTSettlementMilitiaModel : SettlementMilitiaModel
    {
        private readonly SettlementMilitiaModel _previousModel;

        public ROTSettlementMilitiaModel(SettlementMilitiaModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override ExplainedNumber CalculateMilitiaChange(Settlement settlement, bool includeDescriptions = false)
        {
            var result = _previousModel.CalculateMilitiaChange(settlement, includeDescriptions);

            // Settlements not listed keep the previous model's result unchanged.
            switch (settlement.StringId)
            {
                case "town_EW4":
                case "ROT_castle60":
                case "ROT_castle61":
                    result.Add(10f, new TextObject("{=ROTSvyr1lKCr}City Watch"));
                    break;
                case "town_EN4":
                case "town_EN5":
                case "town_B2":
                case "town_S3":
                case "town_EN1":
                case "town_EW1":
                case "town_EW3":
                case "town_A1":
                case "town_V6":
                case "ROT_town3":
                case "town_V2":
                case "town_V9":
                case "town_A5":
                case "ROT_town14":
                    // For example, a previous change of 2 at town_V6 becomes 7.
                    result.Add(5f, new TextObject("{=militarybase}Base"));
                    break;
            }

            return result;
        }

        public override float CalculateEliteMilitiaSpawnChance(Settlement settlement)
        {
            var result = _previousModel.CalculateEliteMilitiaSpawnChance(settlement);

            switch (settlement.StringId)
            {
                case "town_EW4":
                case "ROT_castle60":
                case "ROT_castle61":
                    // This replaces the previous model's chance instead of adding to it.
                    result = 1f;
                    break;
                // This list matches the militia list above minus ROT_town14, which keeps the
                // previous model's elite chance.
                case "town_EN4":
                case "town_EN5":
                case "town_A5":
                case "town_B2":
                case "town_S3":
                case "town_EN1":
                case "town_EW1":
                case "town_EW3":
                case "town_A1":
                case "town_V6":
                case "ROT_town3":
                case "town_V2":
                case "town_V9":
                    // The bonus is added to the previous chance and returned as is. For example,
                    // 0.3 becomes 0.5 and 0.9 becomes 1.1.
                    result += 0.2f;
                    break;
            }

            return result;
        }

        public override int MilitiaToSpawnAfterSiege(Town town)
        {
            return _previousModel.MilitiaToSpawnAfterSiege(town);
        }

        public override void CalculateMilitiaSpawnRate(Settlement settlement, out float meleeTroopRate, out float rangedTroopRate)
        {
            _previousModel.CalculateMilitiaSpawnRate(settlement, out meleeTroopRate, out rangedTroopRate);
        }
    }
}
