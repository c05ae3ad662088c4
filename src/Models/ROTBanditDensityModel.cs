/*
 * Replaces the game's caps on looter parties, bandit parties and hideouts with fixed counts. The
 * hideout mission troop sizes, first-fight spawn share and the player's troop limit are still read
 * from the wrapped model.
 */
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;

namespace ROT.Models
{
    /// <summary>
    /// Sets custom limits for looter parties, bandit parties and hideouts.
    /// </summary>
    internal class ROTBanditDensityModel(BanditDensityModel previousModel) : BanditDensityModel
    {
        private readonly BanditDensityModel _previousModel = previousModel;

        public override int NumberOfMaximumLooterParties => 700;

        /// <summary>
        /// Caps bandit parties around a hideout, separate from the per-hideout cap of 3 below.
        /// </summary>
        public override int NumberOfMaximumBanditPartiesAroundEachHideout => 10;

        public override int NumberOfMaximumHideoutsAtEachBanditFaction => 25;

        public override int NumberOfInitialHideoutsAtEachBanditFaction => 5;

        /// <summary>
        /// Two parties are needed to infest a hideout and three may stay inside, so the cap leaves
        /// room above the infestation threshold.
        /// </summary>
        public override int NumberOfMinimumBanditPartiesInAHideoutToInfestIt => 2;

        public override int NumberOfMaximumBanditPartiesInEachHideout => 3;
        public override int NumberOfMinimumBanditTroopsInHideoutMission => _previousModel.NumberOfMinimumBanditTroopsInHideoutMission;

        public override int NumberOfMaximumTroopCountForFirstFightInHideout => _previousModel.NumberOfMaximumTroopCountForFirstFightInHideout;

        public override int NumberOfMaximumTroopCountForBossFightInHideout => _previousModel.NumberOfMaximumTroopCountForBossFightInHideout;

        public override float SpawnPercentageForFirstFightInHideoutMission => _previousModel.SpawnPercentageForFirstFightInHideoutMission;

        public override int GetPlayerMaximumTroopCountForHideoutMission(MobileParty party) =>
            _previousModel.GetPlayerMaximumTroopCountForHideoutMission(party);
    }
}
