// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Settlements
{
    public class Village : SettlementComponent
    {
        public enum VillageStates
        {
            Normal,
            BeingRaided,
            ForcedForVolunteers,
            ForcedForSupplies,
            Looted
        }

        public Settlement Bound { get; set; }

        public Settlement TradeBound { get; private set; }

        public VillageStates VillageState { get; set; }

        public float Hearth { get; set; } = 200f;

        // The campaign's daily tick of a village: its hearths change through the prosperity model.
        internal void DailyTick()
        {
            Hearth += Campaign.Current.Models.SettlementProsperityModel.CalculateHearthChange(this).ResultNumber;
        }
    }
}
