// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract class KingdomCreationModel : GameModel
    {
        public abstract int MinimumClanTierToCreateKingdom { get; }
        public abstract int MinimumNumberOfSettlementsOwnedToCreateKingdom { get; }
        public abstract int MinimumTroopCountToCreateKingdom { get; }
        public abstract int MaximumNumberOfInitialPolicies { get; }
        public abstract IEnumerable<CultureObject> GetAvailablePlayerKingdomCultures();
        public abstract bool IsPlayerKingdomAbdicationPossible(out List<TextObject> explanations);
        public abstract bool IsPlayerKingdomCreationPossible(out List<TextObject> explanations);
    }
}
