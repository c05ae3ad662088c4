// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using static TaleWorlds.Core.SkillEffect;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultSkillLevelingManager
    {
        // A party's skill use gives its experience to the hero in that role.
        public void OnPartySkillExercised(MobileParty party, SkillObject skill, float skillXp, PerkRole perkRole = PerkRole.PartyLeader)
        {
            Hero hero = perkRole == PerkRole.Scout ? party.EffectiveScout : perkRole == PerkRole.Engineer ? party.EffectiveEngineer
                : perkRole == PerkRole.Quartermaster ? party.EffectiveQuartermaster : perkRole == PerkRole.Surgeon ? party.EffectiveSurgeon : party.LeaderHero;
            hero?.HeroDeveloper.AddSkillXp(skill, skillXp);
        }
    }
}
