// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Settlements
{
    public class Hideout : SettlementComponent
    {
        public bool IsInfested { get; set; }
    }
}
