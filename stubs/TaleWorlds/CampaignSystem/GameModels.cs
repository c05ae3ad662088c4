// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.GameComponents;

namespace TaleWorlds.CampaignSystem
{
    public class GameModels
    {
        private readonly IEnumerable<object> _models;

        public GameModels(IEnumerable<object> models)
        {
            _models = models;
        }

        public AgeModel AgeModel => Get<AgeModel>();

        public ArmyManagementCalculationModel ArmyManagementCalculationModel => Get<ArmyManagementCalculationModel>();

        public BanditDensityModel BanditDensityModel => Get<BanditDensityModel>();

        public ClanFinanceModel ClanFinanceModel => Get<ClanFinanceModel>();

        public CombatSimulationModel CombatSimulationModel => Get<CombatSimulationModel>();

        public DiplomacyModel DiplomacyModel => Get<DiplomacyModel>();

        public EncounterGameMenuModel EncounterGameMenuModel => Get<EncounterGameMenuModel>();

        /// <summary>
        /// Typed as DefaultEncounterModel here, where the game's property is the abstract
        /// EncounterModel, so a model deriving only from that base is not found; the loyalty and
        /// prosperity properties below differ the same way.
        /// </summary>
        public DefaultEncounterModel EncounterModel => Get<DefaultEncounterModel>();

        public KingdomCreationModel KingdomCreationModel => Get<KingdomCreationModel>();

        public KingdomDecisionPermissionModel KingdomDecisionPermissionModel => Get<KingdomDecisionPermissionModel>();

        public LocationModel LocationModel => Get<LocationModel>();

        public MarriageModel MarriageModel => Get<MarriageModel>();

        public MilitaryPowerModel MilitaryPowerModel => Get<MilitaryPowerModel>();

        public MinorFactionsModel MinorFactionsModel => Get<MinorFactionsModel>();

        public MobilePartyFoodConsumptionModel MobilePartyFoodConsumptionModel => Get<MobilePartyFoodConsumptionModel>();

        public PartyFoodBuyingModel PartyFoodBuyingModel => Get<PartyFoodBuyingModel>();

        public PartyImpairmentModel PartyImpairmentModel => Get<PartyImpairmentModel>();

        public PartySizeLimitModel PartySizeLimitModel => Get<PartySizeLimitModel>();

        public PartySpeedModel PartySpeedModel => Get<PartySpeedModel>();

        public PartyTroopUpgradeModel PartyTroopUpgradeModel => Get<PartyTroopUpgradeModel>();

        public PartyWageModel PartyWageModel => Get<PartyWageModel>();

        public PrisonerRecruitmentCalculationModel PrisonerRecruitmentCalculationModel => Get<PrisonerRecruitmentCalculationModel>();

        public RansomValueCalculationModel RansomValueCalculationModel => Get<RansomValueCalculationModel>();

        public SettlementAccessModel SettlementAccessModel => Get<SettlementAccessModel>();

        public SettlementFoodModel SettlementFoodModel => Get<SettlementFoodModel>();

        public SettlementGarrisonModel SettlementGarrisonModel => Get<SettlementGarrisonModel>();

        public SettlementMilitiaModel SettlementMilitiaModel => Get<SettlementMilitiaModel>();

        public DefaultSettlementLoyaltyModel SettlementLoyaltyModel => Get<DefaultSettlementLoyaltyModel>();

        public DefaultSettlementProsperityModel SettlementProsperityModel => Get<DefaultSettlementProsperityModel>();

        public VoiceOverModel VoiceOverModel => Get<VoiceOverModel>();

        /// <summary>
        /// Every property read repeats this lookup, and the last model of the type wins; the game
        /// resolves its models once, when GameModels is built.
        /// </summary>
        private T Get<T>() where T : class
        {
            return _models.OfType<T>().LastOrDefault();
        }
    }
}
