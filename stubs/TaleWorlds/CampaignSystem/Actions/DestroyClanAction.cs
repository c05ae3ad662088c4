// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Actions
{
    public static class DestroyClanAction
    {
        public static void Apply(Clan destroyedClan)
        {
            ApplyInternal(destroyedClan);
        }

        public static void ApplyByClanLeaderDeath(Clan destroyedClan)
        {
            ApplyInternal(destroyedClan);
        }

        private static void ApplyInternal(Clan destroyedClan)
        {
            destroyedClan.IsEliminated = true;
            destroyedClan.Kingdom = null;
        }
    }
}
