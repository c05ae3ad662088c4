// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultSkillLevelingManager
    {
        private readonly Dictionary<SkillObject, float> _exercisedXp = new Dictionary<SkillObject, float>();

        public void OnPartySkillExercised(MobileParty party, SkillObject skill, float skillXp, global::TaleWorlds.Core.SkillEffect.PerkRole perkRole = global::TaleWorlds.Core.SkillEffect.PerkRole.PartyLeader)
        {
            _exercisedXp.TryGetValue(skill, out float xp);
            _exercisedXp[skill] = xp + skillXp;
        }
    }
}
