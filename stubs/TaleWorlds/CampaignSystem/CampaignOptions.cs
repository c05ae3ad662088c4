// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem
{
    public static class CampaignOptions
    {
        public enum Difficulty
        {
            VeryEasy,
            Easy,
            Realistic
        }

        public static Difficulty BattleDeath { get; set; } = Difficulty.VeryEasy;
    }
}
