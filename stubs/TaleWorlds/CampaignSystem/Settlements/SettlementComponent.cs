// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.Settlements
{
    public abstract class SettlementComponent
    {
        public Settlement Settlement { get; internal set; }

        public TextObject Name => Settlement?.Name;

        public Clan OwnerClan
        {
            get => Settlement?.OwnerClan;
            set => Settlement.OwnerClan = value;
        }

        public IFaction MapFaction => Settlement?.MapFaction;

        public CultureObject Culture => Settlement?.Culture;

        public string BackgroundMeshName { get; set; } = "";
    }
}
