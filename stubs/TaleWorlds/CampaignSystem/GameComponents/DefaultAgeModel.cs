// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultAgeModel : AgeModel
    {
        /// <summary>
        /// Infant, child and teenager ages are all 0 here; the game's model gives rising ages.
        /// </summary>
        public override int BecomeInfantAge => 0;

        public override int BecomeChildAge => 0;

        public override int BecomeTeenagerAge => 0;

        public override int HeroComesOfAge => 18;

        public override int BecomeOldAge => 60;

        public override int MaxAge => 100;

        public override void GetAgeLimitForLocation(CharacterObject character, out int minimumAge, out int maximumAge, string additionalTags = "")
        {
            minimumAge = 0;
            maximumAge = 0;
        }

        public override float GetSkillScalingModifierForAge(Hero hero, SkillObject skill, bool isByNaturalGrowth)
        {
            return 0;
        }
    }
}
