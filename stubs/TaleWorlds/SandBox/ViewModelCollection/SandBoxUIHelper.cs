// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;

namespace SandBox.ViewModelCollection
{
    public static class SandBoxUIHelper
    {
        public static int GetPartyHealthyCount(MobileParty party)
        {
            return party.MemberRoster.TotalHealthyCount;
        }
    }
}
