// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.CharacterDevelopment
{
    public class DefaultPerks
    {
        public static class Scouting
        {
            public static PerkObject BeastWhisperer { get; } = new PerkObject("ScoutingBeastWhisperer", 0.05f);
        }

        public static class Riding
        {
            public static PerkObject Breeder { get; } = new PerkObject("RidingBreeder", 0.02f);
        }
    }
}
