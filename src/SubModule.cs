/*
 * Hooks a game mod into the engine's module lifecycle. At load it applies Harmony patches, checks
 * the load order against module lists, skips the splash screen and swaps the campaign, sandbox and
 * custom battle menu entries for one "Into the Realm" option. At campaign start it clears static
 * caches, registers campaign behaviors and wraps the registered game models; after initialisation
 * it applies further patches once per process, fills missing village trade bounds and warns when
 * another assembly's model has replaced a wrapper. Static fields expose selected behaviors to
 * other code and to the per-frame tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bannerlord.UIExtenderEx;
using HarmonyLib;
using ROT.CampaignBehaviors;
using ROT.Screens;
using SandBox.View.Map;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Extensions;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.GameState;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.SaveSystem;
using TaleWorlds.CampaignSystem.Settlements;
using ROT.Models;
using ROT.Events;
using ROT.Misc;

using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.View;
using TaleWorlds.SaveSystem;
using TaleWorlds.TwoDimension;
using System.Reflection;
using System.Windows.Forms;
using TaleWorlds.Engine;
using Module = TaleWorlds.MountAndBlade.Module;
using ROT.MissionBehaviors;

namespace ROT
{
	public partial class SubModule : MBSubModuleBase
	{
		/// <summary>
		/// Caches are cleared before any behavior is created, so data cached during an earlier game
		/// in the same process is not reused by the behaviors added below.
		/// </summary>
		protected override void OnGameStart(Game game, IGameStarter gameStarterObject)
		{
			// Non-campaign games leave here, which is what makes the cast to CampaignGameStarter
			// below valid.
			if (!(game.GameType is Campaign))
			{
				return;
			}

			// Clear Cache
			{
				ROTLords.ResetCache();
				ROTSettlements.ResetCache();
				ROTKingdoms.ResetCache();
				ROTClans.ResetCache();
				ROT.HarmonyPatches.Core.InventoryPatches.ResetCache();


			}

			var campaignGameStarter = (CampaignGameStarter)gameStarterObject;
			StorylineWars = new ROTStorylineWars();
			campaignGameStarter.AddBehavior(StorylineWars);


			// When a setting is off its field is not assigned, so it stays null unless an earlier
			// campaign in this process set it; the tick checks DuelsBehavior for null.
			if (ROTSettings.Duels)
			{
				DuelsBehavior = new ROTDuelsBehavior();
				campaignGameStarter.AddBehavior(DuelsBehavior);
			}

			if (ROTSettings.Ravens)
			{
				RavenBehavior = new ROTRavenBehavior();
				campaignGameStarter.AddBehavior(RavenBehavior);
			}

			EventBehavior = new ROTEventBehavior();
			campaignGameStarter.AddBehavior(EventBehavior);

			campaignGameStarter.AddBehavior(new ROTGankBehavior());

			campaignGameStarter.AddBehavior(new ROTSpawnUniqueWanderers());


			TownTradersBehavior = new ROTTownTradersBehavior();
			campaignGameStarter.AddBehavior(TownTradersBehavior);


			campaignGameStarter.AddBehavior(new ROTTradeBoundBehavior());


			CoreBehavior = new ROTCoreBehavior();

			campaignGameStarter.AddBehavior(CoreBehavior);

			campaignGameStarter.AddBehavior(new ROTRaceMap());


			Recruiter = new ROTTroopRecruiter();

			campaignGameStarter.AddBehavior(Recruiter);


			// Removes the base game's item-finding behavior from the starter so it does not run in
			// this campaign.
			campaignGameStarter.RemoveBehaviors<FindingItemOnMapBehavior>();

			DragonBehavior = new ROTDragonBehavior();
			campaignGameStarter.AddBehavior(DragonBehavior);

			campaignGameStarter.AddBehavior(new ValyrianThiefCampaignBehavior());

			campaignGameStarter.AddBehavior(new ROTClanRecruitBehavior());

			campaignGameStarter.AddBehavior(new ROTHouseTroopsBehavior());

			EnlistmentBehavior = new ROTEnlistmentBehavior();
			campaignGameStarter.AddBehavior(EnlistmentBehavior);

			campaignGameStarter.AddBehavior(new ROTEnlistmentMenuBehavior());



			campaignGameStarter.AddBehavior(new ROTRedWeddingBehavior());
			campaignGameStarter.AddBehavior(new ROTSendToWallBehavior());
			campaignGameStarter.AddBehavior(new ROTOthersCampaignBehavior());
			campaignGameStarter.AddBehavior(new ROTEasterEggWeapons());
			campaignGameStarter.AddBehavior(new ROTBanditLeaveHideouts());
			campaignGameStarter.AddBehavior(new ROTRelationshipsBehavior());
			campaignGameStarter.AddBehavior(new ROTRBMCompatibility());
			// Each wrapper receives the model of the same type registered last so far. For
			// example, the militia model added here wraps the game's militia model, and the
			// ROTEasyCastleMilitiaModel added later receives this ROT militia model as its base,
			// forming a chain of two.
			campaignGameStarter.AddModel(
				new ROTKingdomDecisionPermissionModel(GetGameModel<KingdomDecisionPermissionModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTSettlementMilitiaModel(GetGameModel<SettlementMilitiaModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTSettlementFoodModel(GetGameModel<SettlementFoodModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTMilitaryPowerModel(GetGameModel<MilitaryPowerModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTCombatSimulationModel(GetGameModel<CombatSimulationModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTEasyCastleMilitiaModel(GetGameModel<SettlementMilitiaModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTVoiceOverModel(GetGameModel<VoiceOverModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTPartyFoodBuyingModel(GetGameModel<PartyFoodBuyingModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTBanditDensityModel(GetGameModel<BanditDensityModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTSettlementAccessModel(GetGameModel<SettlementAccessModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTPartySpeedModel(GetGameModel<PartySpeedModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTClanFinanceModel(GetGameModel<ClanFinanceModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTMobilePartyFoodConsumptionModel(
					GetGameModel<MobilePartyFoodConsumptionModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTArmyManagementCalculationModel(
					GetGameModel<ArmyManagementCalculationModel>(gameStarterObject)));
			campaignGameStarter.AddModel(new ROTPartySizeLimitModel(
				GetGameModel<PartySizeLimitModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTSettlementGarrisonModel(GetGameModel<SettlementGarrisonModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTPartyImpairmentModel(GetGameModel<PartyImpairmentModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTKingdomCreationModel(GetGameModel<KingdomCreationModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTMarriageModel(GetGameModel<MarriageModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTAgentStatCalculateModel(GetGameModel<AgentStatCalculateModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTAgeModel(GetGameModel<AgeModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTPartyWageModel(GetGameModel<PartyWageModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTTroopUpgradeModel(GetGameModel<PartyTroopUpgradeModel>(gameStarterObject)));
			campaignGameStarter.AddModel(
				new ROTPrisonerRecruitmentCalculationModel(GetGameModel<PrisonerRecruitmentCalculationModel>(gameStarterObject)));
			// _extender lives as long as the SubModule, so registration runs only at the first
			// campaign start; the Ravens setting at that moment decides whether the encyclopedia
			// patches are included for the rest of the process.
			if (_extender == null)
			{

				_extender = UIExtender.Create("ROT-Core");
				var patches = new List<Type>();
				if (ROTSettings.Ravens)
				{
					patches.Add(typeof(UIExtenderPatches.EncyclopediaHeroPagePrefabExtension));
					patches.Add(typeof(UIExtenderPatches.EncyclopediaHeroPageVMMixin));
				}

				patches.Add(typeof(UIExtenderPatches.InquiryElementVMMixin));
				patches.Add(typeof(UIExtenderPatches.HeroVMMixin));
				patches.Add(typeof(UIExtenderPatches.StorylineWarsButton));
				patches.Add(typeof(UIExtenderPatches.KingdomManagementVMMixin));
				patches.Add(typeof(UIExtenderPatches.MissionNameMarkerTargetVMMixin));

				_extender.Register(patches);
				_extender.Enable();
			}

			// Loads the "ui_enlistment" sprite category into the UI resource context on every
			// campaign start so its sprites can be drawn.
			SpriteData sprites = TaleWorlds.Engine.GauntletUI.UIResourceManager.SpriteData;
			TwoDimensionEngineResourceContext resourceContext =
				TaleWorlds.Engine.GauntletUI.UIResourceManager.ResourceContext;
			ResourceDepot uiResourceDepot = TaleWorlds.Engine.GauntletUI.UIResourceManager.UIResourceDepot;
			SpriteCategory spriteCategory = sprites.SpriteCategories["ui_enlistment"];
			spriteCategory.Load(resourceContext, uiResourceDepot);
		}

		/// <summary>
		/// Adds mission behaviors for campaign missions only; the base call is skipped for other
		/// game types.
		/// </summary>
		public override void OnMissionBehaviorInitialize(Mission mission)
		{
			if (!(Game.Current.GameType is Campaign))
			{
				return;
			}

			base.OnMissionBehaviorInitialize(mission);

			mission.AddMissionBehavior(new ROTPoppyMissionView());


			mission.AddMissionBehavior(new ROTDragonMissionBehavior());
			mission.AddMissionBehavior(new ValyrianThiefMissionBehavior());
			mission.AddMissionBehavior(new EasterWeaponSpawner());
			mission.AddMissionBehavior(new ChariotMissionBehavior());

			// Naval battles get an extra logic behavior built with two fixed culture ids.
			if (mission.IsNavalBattle())
			{
				mission.AddMissionBehavior(new NavalBattleLogic("vlandia", "sturgia"));

			}

			// EnlistmentBehavior is the instance registered in OnGameStart; the enlistment mission
			// behavior is added only while the player is enlisted.
			if (EnlistmentBehavior.IsEnlisted)
				mission.AddMissionBehavior(new ROTEnlistmentMissionBehavior());
		}

		private Harmony _harmony;
		private UIExtender _extender;
		private bool _runTimePatched;

		protected override void OnSubModuleLoad()
		{
			// PatchAll applies every attribute-declared patch in this assembly under this Harmony
			// id; the run-time patches later reuse the same instance.
			_harmony = new Harmony("realmofthrones.core");
			_harmony.PatchAll();
			CheckBannedModules();
			// Setting the module's private splash flag through reflection marks the splash screen
			// as already played.
			AccessTools.Field(typeof(Module), "_splashScreenPlayed")
				.SetValue(Module.CurrentModule, true);
			// Any main-menu option whose name contains one of these three substrings is removed,
			// so a name like "SandBox Campaign" is caught by either check.
			Traverse.Create(Module.CurrentModule).Field<List<InitialStateOption>>("_initialStateOptions").Value
				.RemoveAll(i => (i.Name.Contains("Campaign") || i.Name.Contains("SandBox")) || i.Name.Contains("Custom Battle"));

			// The new option starts a game with this module's game mode manager; the second lambda
			// disables it, with no reason text, whenever only core content is enabled.
			Module.CurrentModule.AddInitialStateOption(new InitialStateOption("Into the Realm",
				new TextObject("{=171fTtIN}Into the Realm"), 3,
				() => MBGameManager.StartNewGame(new RealmOfThronesGameModeManager()),
				() => (Module.CurrentModule.IsOnlyCoreContentEnabled, null)));
		}


		/// <summary>
		/// Creates one special hero from the first lord character whose id starts with "lord_" and
		/// makes it leader of every bandit clan, though its own Clan is only the first bandit
		/// faction. First throws if no character matches.
		/// </summary>
		public override void OnAfterGameInitializationFinished(Game game, object starterObject)
		{
			if (!(game.GameType is Campaign))
			{
				return;
			}

			base.OnAfterGameInitializationFinished(game, starterObject);
			CharacterObject lord = CharacterObject.All.First(
				c => c.Occupation == Occupation.Lord && c.StringId.StartsWith("lord_"));
			Hero hero = HeroCreator.CreateSpecialHero(lord);
			hero.Clan = Clan.BanditFactions.First();
			foreach (Clan clan in Clan.BanditFactions)
			{
				clan.SetLeader(hero);
			}
		}


		public override void OnGameInitializationFinished(Game game)
		{
			if (!(game.GameType is Campaign))
			{
				return;
			}
			// These patches are applied at run time after the game finishes initialising, not
			// through PatchAll at load, and only on the first campaign of the process. Both
			// TakePrisonerAction prefixes run on the same method.
			if (!_runTimePatched)
			{
				this._harmony.Patch(AccessTools.Method(typeof(DefaultSettlementProsperityModel), "CalculateHearthChangeInternal"), new HarmonyMethod(AccessTools.Method(typeof(ROT.HarmonyPatches.Core.DefaultSettlementProsperityModelPatches), "Prefix")));
				this._harmony.Patch(AccessTools.Method(typeof(TakePrisonerAction), "ApplyInternal"), new HarmonyMethod(AccessTools.Method(typeof(TakePrisonerActionPatch), "ApplyInternalPrefix")));
				this._harmony.Patch(AccessTools.Method(typeof(TakePrisonerAction), "ApplyInternal"), new HarmonyMethod(AccessTools.Method(typeof(TakePrisonerActionPatch2), "ApplyInternalPrefix")));
				// The flag is set only after all three calls, so a second campaign in the same
				// process does not register these prefixes again.
				_runTimePatched = true;
			}
			base.OnGameInitializationFinished(game);

			// Villages bound to a bandit-faction settlement that have no trade bound get their
			// bound settlement as trade bound. The property is set through reflection rather than
			// direct assignment.
			foreach (var village in Settlement.FindAll(s => s.IsVillage).Select(s => s.Village))
			{
				if (village.Bound.MapFaction.IsBanditFaction && village.TradeBound == null)
				{
					AccessTools.Property(village.GetType(), "TradeBound").SetValue(village, village.Bound);
				}
			}

			// Every model wrapped in OnGameStart except the easy castle militia and settlement
			// access models is checked, plus the mission-side agent stat model.
			ValidateGameModel(Campaign.Current.Models.KingdomDecisionPermissionModel);
			ValidateGameModel(Campaign.Current.Models.SettlementMilitiaModel);
			ValidateGameModel(Campaign.Current.Models.SettlementFoodModel);
			ValidateGameModel(Campaign.Current.Models.MilitaryPowerModel);
			ValidateGameModel(Campaign.Current.Models.CombatSimulationModel);
			ValidateGameModel(Campaign.Current.Models.VoiceOverModel);
			ValidateGameModel(Campaign.Current.Models.PartyFoodBuyingModel);
			ValidateGameModel(Campaign.Current.Models.BanditDensityModel);
			ValidateGameModel(Campaign.Current.Models.ClanFinanceModel);
			ValidateGameModel(Campaign.Current.Models.MobilePartyFoodConsumptionModel);
			ValidateGameModel(Campaign.Current.Models.ArmyManagementCalculationModel);
			ValidateGameModel(Campaign.Current.Models.AgeModel);
			ValidateGameModel(Campaign.Current.Models.PartyWageModel);
			ValidateGameModel(Campaign.Current.Models.MarriageModel);
			ValidateGameModel(Campaign.Current.Models.PartyTroopUpgradeModel);
			ValidateGameModel(Campaign.Current.Models.PartySizeLimitModel);
			ValidateGameModel(Campaign.Current.Models.SettlementGarrisonModel);
			ValidateGameModel(Campaign.Current.Models.PartyImpairmentModel);
			ValidateGameModel(Campaign.Current.Models.KingdomCreationModel);
			ValidateGameModel(Campaign.Current.Models.PrisonerRecruitmentCalculationModel);
			ValidateGameModel(MissionGameModels.Current.AgentStatCalculateModel);
		}

		/// <summary>
		/// Module names are matched exactly and case-sensitively against the load order in
		/// CheckBannedModules.
		/// </summary>
		private readonly List<string> _bannedModules = new List<string> { "BannerKings", "TOR_Core", "CA_EagleRising" };
		private readonly List<string> _integratedModules = new List<string> { "StopStarvingYourselves", "BannerColorPersistence", "MolochsDuels" };
		private readonly List<string> _overlappingModules = new List<string> { "RecruitYourOwnCulture", "SmartRBMpatch" };

		internal static ROTRavenBehavior RavenBehavior;
		internal static ROTCoreBehavior CoreBehavior;
		internal static ROTTownTradersBehavior TownTradersBehavior;
		internal static ROTStorylineWars StorylineWars;
		internal static ROTDuelsBehavior DuelsBehavior;
		internal static ROTEnlistmentBehavior EnlistmentBehavior;
		internal static ROTEventBehavior EventBehavior;

		internal static ROTTroopRecruiter Recruiter;

		internal static StorylinePopupLayer StorylinePopupManager;
		internal static ROTDragonBehavior DragonBehavior;

		/// <summary>
		/// Runs before the first menu screen: the popup layer is created first, then the
		/// compatibility popup is shown.
		/// </summary>
		protected override void OnBeforeInitialModuleScreenSetAsRoot()
		{
			StorylinePopupManager = new StorylinePopupLayer();
			LaunchDiplomacyCompatibilityPopup();
		}
		/// <summary>
		/// Runs every application tick but acts only while the campaign map is the active state.
		/// </summary>
		protected override void OnApplicationTick(float dt)
		{
			if (GameStateManager.Current is not null &&
				GameStateManager.Current.ActiveState is MapState)
			{
				if(DuelsBehavior is not null)
				{
					// Only one duel menu opens per tick: if both flags are set, "Duels" opens and
					// clears its flag, and showNKDuelMenu stays set until the next tick.
					if (DuelsBehavior._duelStarted)
					{
						GameMenu.ActivateGameMenu("Duels");
						DuelsBehavior._duelStarted = false;
					}
					else if (DuelsBehavior.showNKDuelMenu)
					{
						GameMenu.ActivateGameMenu("nk_Duel");
						DuelsBehavior.showNKDuelMenu = false;
					}
				}

				// While the enlisted party is in a map event, the enlistment behavior is notified
				// with both leader parties on every tick, but only when no player encounter is
				// running and both sides still have troops.
				if ((EnlistmentBehavior?.IsEnlisted ?? false) && EnlistmentBehavior.EnlistedParty.MapEvent != null)
				{
					MapEvent mapEvent = EnlistmentBehavior.EnlistedParty.MapEvent;
					// Returning here ends the whole tick, so nothing after this block would run
					// while an encounter exists.
					if (PlayerEncounter.Current != null) return;
					if (mapEvent.HasTroopsOnBothSides())
					{
						EnlistmentBehavior.OnMapEventStarted(mapEvent, mapEvent.AttackerSide.LeaderParty, mapEvent.DefenderSide.LeaderParty);
					}
				}
			}
		}
		/// <summary>
		/// Models from this assembly pass silently. A foreign model whose direct base class is
		/// abstract also passes; one derived from a concrete class triggers a red message naming
		/// the other assembly and asking for this one to load below it.
		/// </summary>
		private void ValidateGameModel(GameModel model)
		{
			if (model.GetType().Assembly == GetType().Assembly)
			{
				return;
			}

			if (!model.GetType().BaseType.IsAbstract)
			{
				var message = new TextObject("{=I2LlBDKr}Game Model Error: Please move " + GetType().Assembly.GetName().Name + " below " + model.GetType().Assembly.GetName().Name + " in your load order to ensure mod compatibility. The other mod is preventing parts of ROT's code from running. If you disregard this message you should expect issues.");
				InformationManager.DisplayMessage(new InformationMessage(message.ToString(), Colors.Red));
			}
		}

		private void LaunchDiplomacyCompatibilityPopup()
		{
			// The Diplomacy module's wars pass through the DeclareWarAction patch in
			// HarmonyPatches/ModCompatibility/Diplomacy.cs; the player is told so once at start.
			if (!TaleWorlds.Engine.Utilities.GetModulesNames().Contains("Diplomacy"))
			{
				return;
			}

			// One OK button, no negative button and no callbacks; the final true argument pauses
			// the game while the inquiry is open.
			InformationManager.ShowInquiry(new InquiryData(new TextObject("{=ROTq7DpLc2Vw}Diplomacy Detected").ToString(),
				new TextObject("{=ROTm4KsZt8Hn}Diplomacy is compatible with this module. Wars it declares still follow this module's Night's Watch and Free Folk settings.").ToString(),
				true, false, new TextObject("{=ROTb2WfQx6Ke}OK").ToString(), string.Empty, null, null), true);
		}

		/// <summary>
		/// The model of type T registered last with the starter, so each ROT model wraps the one
		/// before it.
		/// </summary>
		private static T GetGameModel<T>(IGameStarter gameStarterObject) where T : GameModel
		{
			// LastOrDefault yields null when no model of T is registered, and that null is what
			// the wrapper receives.
			return gameStarterObject.Models.OfType<T>().LastOrDefault();
		}

		/// <summary>
		/// Scans the load order once at module load; the process may be ended here before any game
		/// starts.
		/// </summary>
		private void CheckBannedModules()
		{

			string[] loadOrder = TaleWorlds.Engine.Utilities.GetModulesNames();
			var displayMessage = false;

			string integratedModulesText = "";
			string bannedModulesText = "";
			string overlappingModulesText = "";
			var hasRBM = false;


			foreach (var module in loadOrder)
			{
				// hasRBM becomes true only once "RBM" appears earlier in the load order than the
				// current entry.
				if (module == "RBM")
				{
					hasRBM = true;
				}

				// If "ROT-Content" is reached before "RBM" but RBM's SubModule type can still be
				// found, the RBM module is loaded but placed later; an OK-only box is shown and
				// the process exits with code 1.
				if (module == "ROT-Content" && !hasRBM)
				{
					if (AccessTools.TypeByName("RBM.SubModule") is not null)
					{
						var needsRBM = new TextObject("{=ROTdjeRzqby}You must load RBM before ROT").ToString();


						var needsRBMResult = System.Windows.Forms.MessageBox.Show(needsRBM, new TextObject("{=ROTU9Tp6fp0Q}Mod Incompatibility Detected").ToString(),
							MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						if (needsRBMResult == DialogResult.OK)
							Environment.Exit(1);
					}
				}

				if (_integratedModules.Contains(module))
				{
					// Names are joined by commas in load order, so integrated modules A then B
					// give "A,B".
					integratedModulesText += integratedModulesText.Length > 0 ? "," + module : module;
					displayMessage = true;
				}

				if (_bannedModules.Contains(module))
				{
					bannedModulesText += bannedModulesText.Length > 0 ? "," + module : module;
					displayMessage = true;
				}

				if (_overlappingModules.Contains(module))
				{
					overlappingModulesText += overlappingModulesText.Length > 0 ? "," + module : module;
					displayMessage = true;
				}
			}

			// Sections are added only for non-empty lists, each ending in two line breaks, and the
			// closing advice is always appended.
			if (displayMessage)
			{
				string messageText = string.Empty;

				if (integratedModulesText.Length > 0)
				{
					messageText += new TextObject("{=ROTFsFmcwuMP}The following modules have already been integrated into Realm of Thrones and should be disabled: {INTEGRATED}\r\n\r\n")
						.SetTextVariable("INTEGRATED", integratedModulesText).ToString();
				}

				if (bannedModulesText.Length > 0)
				{
					messageText += new TextObject("{=ROT57acSEVpx}The following modules are incompatible with Realm of Thrones and should be disabled: {BANNED}\r\n\r\n")
						.SetTextVariable("BANNED", bannedModulesText).ToString();
				}

				if (overlappingModulesText.Length > 0)
				{
					messageText += new TextObject("{=ROTOP5M0i4q}The following modules have overlapping features with Realm of Thrones and should be disabled: {OVERLAPPING}\r\n\r\n")
						.SetTextVariable("OVERLAPPING", overlappingModulesText).ToString();
				}

				messageText += new TextObject("{=ROTSdbsHQKG0}You should close Bannerlord now to avoid compatibility issues.").ToString();

				var result = System.Windows.Forms.MessageBox.Show(messageText, new TextObject("{=ROTU9Tp6fp0Q}Mod Incompatibility Detected").ToString(),
					MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
				// OK ends the process with code 1; Cancel lets loading continue despite the listed
				// modules.
				if (result == DialogResult.OK)
					Environment.Exit(1);
			}
		}
	}
}
