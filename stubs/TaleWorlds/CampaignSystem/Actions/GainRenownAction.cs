// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Actions
{
    public static class GainRenownAction
    {
        public static void Apply(Hero hero, float renownValue, bool doNotNotify = false)
        {
            hero.Clan?.AddRenown(renownValue, !doNotNotify);
        }
    }
}
