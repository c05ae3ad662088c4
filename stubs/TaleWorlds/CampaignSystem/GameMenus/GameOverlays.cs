// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.GameMenus
{
    public static class GameOverlays
    {
        public enum MenuOverlayType
        {
            None,
            SettlementWithParties,
            SettlementWithCharacters,
            SettlementWithBoth,
            Encounter
        }
    }
}
