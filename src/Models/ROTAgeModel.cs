/*
 * Makes the age at which heroes count as old a fixed 67 and leaves every other age threshold,
 * location age limit and age-based skill scaling to the wrapped model. The model passed in
 * receives all calls except BecomeOldAge.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.Core;

namespace ROT.Models
{
    internal class ROTAgeModel(AgeModel previousModel) : AgeModel
    {
        private readonly AgeModel _previousModel = previousModel;

        public override int BecomeInfantAge => _previousModel.BecomeInfantAge;

        public override int BecomeChildAge => _previousModel.BecomeChildAge;

        public override int BecomeTeenagerAge => _previousModel.BecomeTeenagerAge;

        public override int HeroComesOfAge => _previousModel.HeroComesOfAge;

        /// <summary>
        /// Fixed here rather than read from the wrapped model, so it ignores whatever the previous
        /// model defines.
        /// </summary>
        public override int BecomeOldAge => 67;
        public override int MaxAge => _previousModel.MaxAge;

        public override void GetAgeLimitForLocation(CharacterObject character, out int minimumAge, out int maximumAge, string additionalTags = "")
        {
            _previousModel.GetAgeLimitForLocation(character, out minimumAge, out maximumAge, additionalTags);
        }

        public override float GetSkillScalingModifierForAge(Hero hero, SkillObject skill, bool isByNaturalGrowth)
        {
            return _previousModel.GetSkillScalingModifierForAge(hero, skill, isByNaturalGrowth);
        }
    }
}
