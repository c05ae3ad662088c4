/*
 * Wraps the previous party wage model. It overrides wages for one troop id and for one culture,
 * and it zeroes the whole wage bill of White Walker parties and of garrisons in settlements they
 * own. Everything else is forwarded.
 */
using ROT;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;

namespace ROT.Models
{
    internal class ROTPartyWageModel : PartyWageModel
    {
        private readonly PartyWageModel _previousModel;

        public ROTPartyWageModel(PartyWageModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override int MaxWage => _previousModel.MaxWage;

        public override int GetCharacterWage(CharacterObject character)
        {
            // Troops with this exact string id cost nothing per unit, whatever their tier.
            if (character.StringId == "unsullied")
            {
                return 0;
            }
            else if(character.Culture.StringId == "whitewalker")
            {
                // The wage equals the tier here, so a tier 3 troop of this culture costs 3.
                return character.Tier;
            }
            else
            {
                return _previousModel.GetCharacterWage(character);
            }
        }

        public override ExplainedNumber GetTotalWage(MobileParty mobileParty, bool includeDescriptions = false)
        {
            // A party pays nothing if its actual clan is a White Walker clan, or if it is a
            // garrison in a settlement whose owner clan is one. The zero ExplainedNumber carries
            // no description lines even when includeDescriptions is set.
            if (mobileParty?.ActualClan?.IsWhiteWalker() == true
                || (mobileParty.IsGarrison && mobileParty.CurrentSettlement?.OwnerClan?.IsWhiteWalker() == true))
            {
                return new ExplainedNumber(0f);
            }

            return _previousModel.GetTotalWage(mobileParty, includeDescriptions);
        }

        public override int GetTroopRecruitmentCost(CharacterObject troop, Hero buyerHero, bool withoutItemCost = false)
        {
            return _previousModel.GetTroopRecruitmentCost(troop, buyerHero, withoutItemCost);
        }
    }
}
