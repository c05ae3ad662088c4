// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Encounters
{
    public enum PlayerEncounterState
    {
        Begin,
        Wait,
        PrepareResults,
        ApplyResults,
        PlayerVictory,
        PlayerTotalDefeat,
        CaptureHeroes,
        FreeHeroes,
        LootParty,
        LootInventory,
        End
    }
}
