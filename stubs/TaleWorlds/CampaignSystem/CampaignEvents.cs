// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem
{
    /// <summary>
    /// One shared instance holds an event object per campaign hook, and each static property
    /// returns that instance's field. Replacing Instance therefore swaps every event at once, and
    /// listeners on the old events no longer fire.
    /// </summary>
    public class CampaignEvents
    {
        internal static CampaignEvents Instance { get; set; } = new CampaignEvents();

        private readonly MbEvent<MobileParty, PartyThinkParams> _aiHourlyTickEvent = new MbEvent<MobileParty, PartyThinkParams>();
        private readonly ReferenceMBEvent<Hero, KillCharacterAction.KillCharacterActionDetail, bool> _canHeroDieEvent = new ReferenceMBEvent<Hero, KillCharacterAction.KillCharacterActionDetail, bool>();
        private readonly MbEvent<Clan> _dailyTickClanEvent = new MbEvent<Clan>();
        private readonly MbEvent _dailyTickEvent = new MbEvent();
        private readonly MbEvent<MobileParty> _dailyTickPartyEvent = new MbEvent<MobileParty>();
        private readonly MbEvent<Settlement> _dailyTickSettlementEvent = new MbEvent<Settlement>();
        private readonly MbEvent<MenuCallbackArgs> _gameMenuOpened = new MbEvent<MenuCallbackArgs>();
        private readonly MbEvent<Hero, bool> _heroCreated = new MbEvent<Hero, bool>();
        private readonly MbEvent<Hero, PartyBase, IFaction, EndCaptivityDetail> _heroPrisonerReleased = new MbEvent<Hero, PartyBase, IFaction, EndCaptivityDetail>();
        private readonly MbEvent _hourlyTickEvent = new MbEvent();
        private readonly MbEvent<Kingdom> _kingdomDestroyedEvent = new MbEvent<Kingdom>();
        private readonly MbEvent<Dictionary<string, int>> _locationCharactersAreReadyToSpawnEvent = new MbEvent<Dictionary<string, int>>();
        private readonly MbEvent<MapEvent> _mapEventEnded = new MbEvent<MapEvent>();
        private readonly MbEvent<MapEvent, PartyBase, PartyBase> _mapEventStarted = new MbEvent<MapEvent, PartyBase, PartyBase>();
        private readonly MbEvent<MobileParty> _mobilePartyCreated = new MbEvent<MobileParty>();
        private readonly MbEvent<CampaignGameStarter> _onAfterSessionLaunchedEvent = new MbEvent<CampaignGameStarter>();
        private readonly MbEvent _onCharacterCreationIsOverEvent = new MbEvent();
        private readonly MbEvent<CampaignGameStarter> _onGameLoadedEvent = new MbEvent<CampaignGameStarter>();
        private readonly MbEvent<CampaignGameStarter> _onNewGameCreatedEvent = new MbEvent<CampaignGameStarter>();
        private readonly MbEvent<MapEvent> _onPlayerBattleEndEvent = new MbEvent<MapEvent>();
        private readonly MbEvent<CampaignGameStarter> _onSessionLaunchedEvent = new MbEvent<CampaignGameStarter>();
        private readonly MbEvent<Settlement, bool, Hero, Hero, Hero, ChangeOwnerOfSettlementAction.ChangeOwnerOfSettlementDetail> _onSettlementOwnerChangedEvent = new MbEvent<Settlement, bool, Hero, Hero, Hero, ChangeOwnerOfSettlementAction.ChangeOwnerOfSettlementDetail>();
        private readonly MbEvent<Hero, Settlement, Hero, CharacterObject, int> _onTroopRecruitedEvent = new MbEvent<Hero, Settlement, Hero, CharacterObject, int>();
        private readonly MbEvent<BattleSideEnum, RaidEventComponent> _raidCompletedEvent = new MbEvent<BattleSideEnum, RaidEventComponent>();
        private readonly MbEvent<MobileParty, Settlement, Hero> _settlementEntered = new MbEvent<MobileParty, Settlement, Hero>();
        private readonly MbEvent<Settlement, MobileParty, bool, MapEvent.BattleTypes> _siegeCompletedEvent = new MbEvent<Settlement, MobileParty, bool, MapEvent.BattleTypes>();
        private readonly MbEvent<float> _tickEvent = new MbEvent<float>();
        private readonly MbEvent<IFaction, IFaction, DeclareWarAction.DeclareWarDetail> _warDeclared = new MbEvent<IFaction, IFaction, DeclareWarAction.DeclareWarDetail>();

        public static MbEvent<MobileParty, PartyThinkParams> AiHourlyTickEvent => Instance._aiHourlyTickEvent;

        public static ReferenceMBEvent<Hero, KillCharacterAction.KillCharacterActionDetail, bool> CanHeroDieEvent => Instance._canHeroDieEvent;

        public static MbEvent<Clan> DailyTickClanEvent => Instance._dailyTickClanEvent;

        public static MbEvent DailyTickEvent => Instance._dailyTickEvent;

        public static MbEvent<MobileParty> DailyTickPartyEvent => Instance._dailyTickPartyEvent;

        public static MbEvent<Settlement> DailyTickSettlementEvent => Instance._dailyTickSettlementEvent;

        public static MbEvent<MenuCallbackArgs> GameMenuOpened => Instance._gameMenuOpened;

        public static MbEvent<Hero, bool> HeroCreated => Instance._heroCreated;

        public static MbEvent<Hero, PartyBase, IFaction, EndCaptivityDetail> HeroPrisonerReleased => Instance._heroPrisonerReleased;

        public static MbEvent HourlyTickEvent => Instance._hourlyTickEvent;

        public static MbEvent<Kingdom> KingdomDestroyedEvent => Instance._kingdomDestroyedEvent;

        public static MbEvent<Dictionary<string, int>> LocationCharactersAreReadyToSpawnEvent => Instance._locationCharactersAreReadyToSpawnEvent;

        public static MbEvent<MapEvent> MapEventEnded => Instance._mapEventEnded;

        public static MbEvent<MapEvent, PartyBase, PartyBase> MapEventStarted => Instance._mapEventStarted;

        public static MbEvent<MobileParty> MobilePartyCreated => Instance._mobilePartyCreated;

        public static MbEvent<CampaignGameStarter> OnAfterSessionLaunchedEvent => Instance._onAfterSessionLaunchedEvent;

        public static MbEvent OnCharacterCreationIsOverEvent => Instance._onCharacterCreationIsOverEvent;

        public static MbEvent<CampaignGameStarter> OnGameLoadedEvent => Instance._onGameLoadedEvent;

        public static MbEvent<CampaignGameStarter> OnNewGameCreatedEvent => Instance._onNewGameCreatedEvent;

        public static MbEvent<MapEvent> OnPlayerBattleEndEvent => Instance._onPlayerBattleEndEvent;

        public static MbEvent<CampaignGameStarter> OnSessionLaunchedEvent => Instance._onSessionLaunchedEvent;

        public static MbEvent<Settlement, bool, Hero, Hero, Hero, ChangeOwnerOfSettlementAction.ChangeOwnerOfSettlementDetail> OnSettlementOwnerChangedEvent => Instance._onSettlementOwnerChangedEvent;

        public static MbEvent<Hero, Settlement, Hero, CharacterObject, int> OnTroopRecruitedEvent => Instance._onTroopRecruitedEvent;

        public static MbEvent<BattleSideEnum, RaidEventComponent> RaidCompletedEvent => Instance._raidCompletedEvent;

        public static MbEvent<MobileParty, Settlement, Hero> SettlementEntered => Instance._settlementEntered;

        public static MbEvent<Settlement, MobileParty, bool, MapEvent.BattleTypes> SiegeCompletedEvent => Instance._siegeCompletedEvent;

        public static MbEvent<float> TickEvent => Instance._tickEvent;

        public static MbEvent<IFaction, IFaction, DeclareWarAction.DeclareWarDetail> WarDeclared => Instance._warDeclared;
    }
}
