// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    /// <summary>
    /// Requirements are zero and both checks return false with no explanation, unlike the game's
    /// model.
    /// </summary>
    public class DefaultKingdomCreationModel : KingdomCreationModel
    {
        public override int MinimumClanTierToCreateKingdom => 0;

        public override int MinimumNumberOfSettlementsOwnedToCreateKingdom => 0;

        public override int MinimumTroopCountToCreateKingdom => 0;

        public override int MaximumNumberOfInitialPolicies => 0;

        public override IEnumerable<CultureObject> GetAvailablePlayerKingdomCultures()
        {
            return new List<CultureObject>();
        }

        public override bool IsPlayerKingdomAbdicationPossible(out List<TextObject> explanations)
        {
            explanations = new List<TextObject>();
            return false;
        }

        public override bool IsPlayerKingdomCreationPossible(out List<TextObject> explanations)
        {
            explanations = new List<TextObject>();
            return false;
        }
    }
}
