/*
 * Wraps the militia model and adjusts only the daily militia change of three named settlements.
 * All other settlements and all other calls go to the previous model unchanged. The size and sign
 * of the adjustment depend on the DebuffedMilitias setting and on whether the player clan owns the
 * settlement.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Localization;

namespace ROT.Models
{
    internal class ROTEasyCastleMilitiaModel : SettlementMilitiaModel
    {
        /// <summary>
        /// Must be supplied non-null, as every member reads it without a check.
        /// </summary>
        private readonly SettlementMilitiaModel _previousModel;
        public ROTEasyCastleMilitiaModel(SettlementMilitiaModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override float CalculateEliteMilitiaSpawnChance(Settlement settlement)
        {
            return _previousModel.CalculateEliteMilitiaSpawnChance(settlement);
        }

        public override ExplainedNumber CalculateMilitiaChange(Settlement settlement, bool includeDescriptions = false)
        {
            // Every branch starts from the previous model's result and adds at most one line
            // labelled Base.
            var result = _previousModel.CalculateMilitiaChange(settlement, includeDescriptions);
            // With the setting on, the three settlements gain 1 militia per day under the player
            // clan and lose 15 per day under any other owner. For example, a base change of 2
            // becomes -13 under another clan.
            if (ROTSettings.DebuffedMilitias)
            {
                // When the owner clan is the player clan, its kingdom is the player clan's
                // kingdom, so this branch is chosen by player ownership.
                if (ReferenceEquals(settlement.OwnerClan, Clan.PlayerClan) && ReferenceEquals(settlement.OwnerClan.Kingdom, Clan.PlayerClan.Kingdom))
                {
                    switch (settlement.StringId)
                    {
                        case "ROT_castle48":
                        case "ROT_town25":
                        case "ROT_town26":
                            result.Add(1, new TextObject("{=militarybase}Base"));
                            break;
                    }
                    return result;
                }

                switch (settlement.StringId)
                {
                    case "ROT_castle48":
                    case "ROT_town25":
                    case "ROT_town26":
                        result.Add(-15, new TextObject("{=militarybase}Base"));
                        break;
                }
                return result;
            }
            
            // With the setting off, the three settlements gain 1 per day whoever owns them.
            switch (settlement.StringId)
            {
                case "ROT_castle48":
                case "ROT_town25":
                case "ROT_town26":
                    result.Add(1, new TextObject("{=militarybase}Base"));
                    break;
            }
            
            return result;
        }

        public override void CalculateMilitiaSpawnRate(Settlement settlement, out float meleeTroopRate,
            out float rangedTroopRate)
        {
            _previousModel.CalculateMilitiaSpawnRate(settlement, out meleeTroopRate, out rangedTroopRate);
        }

        public override int MilitiaToSpawnAfterSiege(Town town)
        {
            return _previousModel.MilitiaToSpawnAfterSiege(town);
        }

    }
}
