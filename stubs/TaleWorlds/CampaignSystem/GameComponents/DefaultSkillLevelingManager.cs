// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using static TaleWorlds.Core.SkillEffect;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultSkillLevelingManager
    {
        private readonly Dictionary<SkillObject, float> _exercisedXp = new Dictionary<SkillObject, float>();

        public void OnPartySkillExercised(MobileParty party, SkillObject skill, float skillXp, PerkRole perkRole = PerkRole.PartyLeader)
        {
            _exercisedXp.TryGetValue(skill, out float xp);
            _exercisedXp[skill] = xp + skillXp;
        }
    }
}
