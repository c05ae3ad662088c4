// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.ViewModelCollection
{
    public static class CampaignUIHelper
    {
        public static string GetMobilePartyBehaviorText(MobileParty party)
        {
            return party.Army != null ? "In an army" : "Patrolling";
        }

        public static CharacterCode GetCharacterCode(CharacterObject character, bool useCivilian = false)
        {
            return CharacterCode.CreateFrom(character);
        }
    }
}
