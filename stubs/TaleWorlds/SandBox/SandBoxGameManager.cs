// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.CampaignBehaviors.AiBehaviors;
using TaleWorlds.CampaignSystem.CampaignBehaviors.BarterBehaviors;
using TaleWorlds.CampaignSystem.CharacterCreationContent;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.GameState;
using TaleWorlds.CampaignSystem.Issues;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Workshops;
using TaleWorlds.CampaignSystem.ViewModelCollection.CharacterCreation;
using TaleWorlds.Core;
using TaleWorlds.Core.ViewModelCollection.Selector;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.ViewModelCollection.FaceGenerator;
using TaleWorlds.ObjectSystem;

namespace SandBox
{
    // Starts a sandbox campaign the way the host does: object types, default models and host
    // behaviours, the modules' OnGameStart, the world's XML, the session events, the map state; loads a save.
    public class SandBoxGameManager : MBGameManager
    {
        // The campaign data a new game loads; the launcher points it at its world file. The world
        // names the player's character with the id "main_hero".
        public static string WorldXmlPath { get; set; }

        // The player's picks at character creation: a culture id and a race's place in the race selector
        // (none: the world's for the player's character).
        public static string CultureChoice { get; set; }

        public static int? RaceChoice { get; set; }

        /// <summary>
        /// This stub runs the whole start in this one call, while the game's manager spreads its
        /// start over loading steps across several frames.
        /// </summary>
        protected override void OnNewGameStarted()
        {
            MBObjectManager objectManager = MBObjectManager.Init();
            objectManager.RegisterType<Monster>("Monster", "Monsters");
            objectManager.RegisterType<ItemObject>("Item", "Items");
            objectManager.RegisterType<ItemObject>("CraftedItem", "CraftedItems");
            objectManager.RegisterType<CraftingPiece>("CraftingPiece", "CraftingPieces");
            objectManager.RegisterType<CultureObject>("Culture", "Cultures");
            objectManager.RegisterType<CharacterObject>("NPCCharacter", "NPCCharacters");
            objectManager.RegisterType<Clan>("Faction", "Factions");
            objectManager.RegisterType<Kingdom>("Kingdom", "Kingdoms");
            objectManager.RegisterType<Hero>("Hero", "Heroes");
            objectManager.RegisterType<Settlement>("Settlement", "Settlements");
            objectManager.RegisterType<PartyTemplateObject>("PartyTemplate", "partyTemplates");
            objectManager.RegisterType<MobileParty>("MobileParty", "MobileParties");
            objectManager.RegisterType<ItemModifier>("ItemModifier", "ItemModifiers");
            objectManager.RegisterType<WorkshopType>("WorkshopType", "WorkshopTypes");
            objectManager.RegisterType<TerrainArea>("TerrainArea", "TerrainAreas");
            // A new game starts with no encounter, battle or mission left from the last one.
            PlayerEncounter.Current = null;
            MapEvent.PlayerMapEvent = null;
            Mission.Current = null;
            Campaign campaign = new Campaign();
            Game game = new Game(campaign, objectManager);
            CampaignGameStarter starter = CreateStarter(campaign, game);
            FaceGen.ReadRaces(MBObjectManager.CreateDocumentFromXmlFile(WorldXmlPath, null));
            objectManager.LoadXml(WorldXmlPath);
            CreatePlayer();
            CreateCharacter(game);
            var mapScene = new MapScene();
            mapScene.Load();
            campaign.MapSceneWrapper = mapScene;
            string distanceCache = new SettlementPositionScript().DistanceCacheFilePath;
            Console.WriteLine("[map] settlement distance cache " + distanceCache + (File.Exists(distanceCache) ? "" : " (none; distances are computed)"));
            campaign.CampaignMissionManager = new CampaignMissionManager();
            MissionGameModels.Current = new MissionGameModels(starter.Models);
            campaign.StartSession(starter);
            campaign.GameStarted = true;
            CampaignEventDispatcher.Instance.OnNewGameCreated(starter);
            CampaignEventDispatcher.Instance.OnSessionLaunched(starter);
            CampaignEventDispatcher.Instance.OnAfterSessionLaunched(starter);
            Module.CurrentModule.OnGameInitializationFinished(game, starter);
            // The world names the player's character, so the character creation is over at once.
            CampaignEventDispatcher.Instance.OnCharacterCreationIsOver();
            game.GameStateManager.PushState(game.GameStateManager.CreateState<MapState>());
        }

        // A save loaded into the running world, as the host's load does: a new session whose new behaviours and models
        // (the host's and each module's OnGameStart) read the save's data, then the loaded and session-launched events.
        public static void LoadGame(Dictionary<string, Dictionary<string, object>> saveData)
        {
            Campaign campaign = Campaign.Current;
            campaign.NewSession();
            CampaignGameStarter starter = CreateStarter(campaign, Game.Current);
            MissionGameModels.Current = new MissionGameModels(starter.Models);
            campaign.StartSession(starter);
            campaign.LoadBehaviorData(saveData);
            CampaignEventDispatcher.Instance.OnGameLoaded(starter);
            CampaignEventDispatcher.Instance.OnSessionLaunched(starter);
            CampaignEventDispatcher.Instance.OnAfterSessionLaunched(starter);
        }

        private static CampaignGameStarter CreateStarter(Campaign campaign, Game game)
        {
            CampaignGameStarter starter = new CampaignGameStarter(campaign.GameMenuManager, campaign.ConversationManager);
            AddDefaultModels(starter);
            AddDefaultBehaviors(starter);
            Module.CurrentModule.OnGameStart(game, starter);
            return starter;
        }

        private static void CreatePlayer()
        {
            CharacterObject player = CharacterObject.Find("main_hero") ?? throw new InvalidOperationException("The world has no character with the id main_hero.");
            CharacterObject.PlayerCharacter = player;
            Hero hero = player.HeroObject;
            Clan.PlayerClan = hero.Clan;
            Clan.PlayerClan.Name = FactionHelper.GenerateClanNameforPlayer();
            Settlement home = hero.HomeSettlement ?? Settlement.All.FirstOrDefault();
            MobileParty party = new MobileParty("player_party") { LeaderHero = hero, Name = new TextObject("{=!}" + hero.Name), Position2D = home?.Position2D ?? default };
            party.MemberRoster.AddToCounts(player, 1, false, 0);
            MobileParty.MainParty = party;
            hero.PartyBelongedTo = party;
        }

        // Character creation as the player passes it with the player's choices (or the world's): the culture
        // stage with the culture, given to the player's character and clan, then the face generator's race
        // selector, whose selected race the character takes.
        private static void CreateCharacter(Game game)
        {
            var content = new CharacterCreationContentBase();
            content.SetSelectedCulture(CultureChoice != null ? MBObjectManager.Instance.GetObject<CultureObject>(CultureChoice) ?? throw new ArgumentException("no culture " + CultureChoice) : CharacterObject.PlayerCharacter.Culture);
            game.GameStateManager.PushState(new CharacterCreationState(content));
            new CharacterCreationCultureStageVM().OnCultureSelection(new CharacterCreationCultureVM(content.GetSelectedCulture()));
            CharacterObject.PlayerCharacter.Culture = Clan.PlayerClan.Culture = content.GetSelectedCulture();
            var faceGen = new FaceGenVM { RaceSelector = new SelectorVM<SelectorItemVM>(FaceGen.GetRaceNames(), RaceChoice ?? CharacterObject.PlayerCharacter.Race, null) };
            CharacterObject.PlayerCharacter.Race = faceGen.RaceSelector.SelectedIndex;
            Console.WriteLine("[character creation] culture " + CharacterObject.PlayerCharacter.Culture?.Name + ", race " + faceGen.RaceSelector.SelectedItem?.StringItem + "; races: "
                + string.Join(", ", faceGen.RaceSelector.ItemList.Select(r => r.StringItem + (r.CanBeSelected ? "" : " (locked)"))));
            game.GameStateManager.PopState();
        }

        /// <summary>
        /// This stub adds only these models and whatever the modules add. The game registers many
        /// more defaults, so any other model is absent from starter.Models here.
        /// </summary>
        private static void AddDefaultModels(CampaignGameStarter starter)
        {
            GameModel[] models =
            {
                new DefaultAgeModel(), new DefaultArmyManagementCalculationModel(), new DefaultBanditDensityModel(),
                new DefaultClanFinanceModel(), new DefaultCombatSimulationModel(), new DefaultDiplomacyModel(),
                new DefaultEncounterGameMenuModel(), new DefaultEncounterModel(), new DefaultKingdomCreationModel(),
                new DefaultKingdomDecisionPermissionModel(), new DefaultLocationModel(), new DefaultMarriageModel(),
                new DefaultMilitaryPowerModel(), new DefaultMinorFactionsModel(), new DefaultMobilePartyFoodConsumptionModel(),
                new DefaultPartyFoodBuyingModel(), new DefaultPartyImpairmentModel(), new DefaultPartySizeLimitModel(),
                new DefaultPartySpeedModel(), new DefaultPartyTroopUpgradeModel(), new DefaultPartyWageModel(),
                new DefaultPrisonerRecruitmentCalculationModel(), new DefaultRansomValueCalculationModel(),
                new DefaultSettlementAccessModel(), new DefaultSettlementFoodModel(), new DefaultSettlementGarrisonModel(),
                new DefaultSettlementLoyaltyModel(), new DefaultSettlementMilitiaModel(), new DefaultSettlementProsperityModel(),
                new DefaultVoiceOverModel(), new DefaultAgentStatCalculateModel()
            };
            foreach (GameModel model in models)
            {
                starter.AddModel(model);
            }
        }

        /// <summary>
        /// The same holds for behaviours: the game adds far more default campaign behaviours than
        /// this list does.
        /// </summary>
        private static void AddDefaultBehaviors(CampaignGameStarter starter)
        {
            CampaignBehaviorBase[] behaviors =
            {
                new AiVisitSettlementBehavior(), new AiPatrollingBehavior(), new BanditsCampaignBehavior(), new CompanionsCampaignBehavior(),
                new CraftingCampaignBehavior(), new DiplomaticBartersBehavior(), new EncounterGameMenuBehavior(),
                new FactionDiscontinuationCampaignBehavior(), new FindingItemOnMapBehavior(), new FoodConsumptionBehavior(),
                new HeroSpawnCampaignBehavior(), new LordConversationsCampaignBehavior(), new MarriageOfferCampaignBehavior(),
                new PlayerTownVisitCampaignBehavior(), new RansomOfferCampaignBehavior(), new RecruitmentCampaignBehavior(),
                new RomanceCampaignBehavior(), new SiegeAftermathCampaignBehavior(), new SiegeEventCampaignBehavior(),
                new TournamentCampaignBehavior(), new VassalAndMercenaryOfferCampaignBehavior(),
                new VillageHostileActionCampaignBehavior(), new SandBox.CampaignBehaviors.WorkshopsCharactersCampaignBehavior(),
                new GangLeaderNeedsToOffloadStolenGoodsIssueBehavior()
            };
            foreach (CampaignBehaviorBase behavior in behaviors)
            {
                starter.AddBehavior(behavior);
            }
        }
    }
}
