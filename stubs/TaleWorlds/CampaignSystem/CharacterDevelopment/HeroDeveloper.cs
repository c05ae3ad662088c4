// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.CharacterDevelopment
{
    public class HeroDeveloper
    {
        private readonly Dictionary<SkillObject, float> _skillXps = new Dictionary<SkillObject, float>();

        public HeroDeveloper(Hero hero)
        {
            Hero = hero;
        }

        public Hero Hero { get; }

        /// <summary>
        /// This stub adds rawXp unchanged and ignores both flags, and no skill level ever rises;
        /// the game scales the XP by the hero's learning rate when isAffectedByFocusFactor is true
        /// and raises the skill level as XP builds up.
        /// </summary>
        public void AddSkillXp(SkillObject skill, float rawXp, bool isAffectedByFocusFactor = true, bool shouldNotify = true)
        {
            _skillXps.TryGetValue(skill, out float xp);
            _skillXps[skill] = xp + rawXp;
        }

        public float GetSkillXpProgress(SkillObject skill)
        {
            return _skillXps.TryGetValue(skill, out float xp) ? xp : 0f;
        }
    }
}
