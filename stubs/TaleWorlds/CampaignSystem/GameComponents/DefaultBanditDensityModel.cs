// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    /// <summary>
    /// Every limit is zero here, whereas the game's model gives positive counts and spawn
    /// percentages.
    /// </summary>
    public class DefaultBanditDensityModel : BanditDensityModel
    {
        public override int NumberOfMaximumLooterParties => 0;

        public override int NumberOfMaximumBanditPartiesAroundEachHideout => 0;

        public override int NumberOfMaximumHideoutsAtEachBanditFaction => 0;

        public override int NumberOfInitialHideoutsAtEachBanditFaction => 0;

        public override int NumberOfMinimumBanditPartiesInAHideoutToInfestIt => 0;

        public override int NumberOfMaximumBanditPartiesInEachHideout => 0;

        public override int NumberOfMinimumBanditTroopsInHideoutMission => 0;

        public override int NumberOfMaximumTroopCountForFirstFightInHideout => 0;

        public override int NumberOfMaximumTroopCountForBossFightInHideout => 0;

        public override float SpawnPercentageForFirstFightInHideoutMission => 0;

        public override int GetPlayerMaximumTroopCountForHideoutMission(MobileParty party)
        {
            return 0;
        }
    }
}
