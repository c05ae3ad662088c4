// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;

namespace TaleWorlds.CampaignSystem.BarterSystem
{
    public abstract class Barterable
    {
        protected Barterable(Hero originalOwner, PartyBase originalParty)
        {
            OriginalOwner = originalOwner;
            OriginalParty = originalParty;
        }

        public Hero OriginalOwner { get; }

        public PartyBase OriginalParty { get; }

        public abstract void Apply();
    }
}
