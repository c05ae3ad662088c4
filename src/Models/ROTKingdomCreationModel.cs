/*
 * Wraps the kingdom creation model and forwards everything to it. The one exception is that a main
 * hero who is a White Walker or a wight is refused permission to found a kingdom.
 */
using System.Collections.Generic;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.Localization;

namespace ROT.Models
{
    internal class ROTKingdomCreationModel : KingdomCreationModel
    {
        /// <summary>
        /// Must be supplied non-null, as every member reads it without a check.
        /// </summary>
        private readonly KingdomCreationModel _previousModel;

        internal ROTKingdomCreationModel(KingdomCreationModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override int MinimumClanTierToCreateKingdom => _previousModel.MinimumClanTierToCreateKingdom;

        public override int MinimumNumberOfSettlementsOwnedToCreateKingdom =>
            _previousModel.MinimumNumberOfSettlementsOwnedToCreateKingdom;

        public override int MinimumTroopCountToCreateKingdom => _previousModel.MinimumTroopCountToCreateKingdom;

        public override int MaximumNumberOfInitialPolicies => _previousModel.MaximumNumberOfInitialPolicies;

        public override IEnumerable<CultureObject> GetAvailablePlayerKingdomCultures()
        {
            return _previousModel.GetAvailablePlayerKingdomCultures();
        }

        public override bool IsPlayerKingdomAbdicationPossible(out List<TextObject> explanations)
        {
            return _previousModel.IsPlayerKingdomAbdicationPossible(out explanations);
        }

        public override bool IsPlayerKingdomCreationPossible(out List<TextObject> explanations)
        {
            // This check runs before the previous model is asked. An undead main hero gets one
            // fixed explanation instead of the normal list of unmet requirements. The out
            // parameter is assigned on both paths.
            if (Hero.MainHero.IsWhiteWalker() || Hero.MainHero.IsWight())
            {
                explanations = new List<TextObject>();
                explanations.Add(new TextObject("{=ROTcPSDoB4K}You cannot create a kingdom."));
                return false;
            }
            return _previousModel.IsPlayerKingdomCreationPossible(out explanations);
        }
    }
}
