// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Party.PartyComponents
{
    public class WarPartyComponent : PartyComponent
    {
        public WarPartyComponent(Clan clan, Hero leader)
        {
            WarPartyClan = clan;
            Leader = leader;
        }

        public Clan WarPartyClan { get; }

        public Hero Leader { get; }

        public override Hero PartyOwner => Leader;

        public override Clan Clan => WarPartyClan;
    }
}
