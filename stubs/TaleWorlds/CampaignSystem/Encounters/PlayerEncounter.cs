// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Inventory;
using TaleWorlds.CampaignSystem.Map;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace TaleWorlds.CampaignSystem.Encounters
{
    public class PlayerEncounter
    {
        private PlayerEncounterState _mapEventState;

        private MapEvent _mapEvent;

        private PartyBase _encounteredParty;

        private PartyBase _attackerParty;

        private PartyBase _defenderParty;

        private bool _stateHandled;

        private bool _meetingDone;

        private List<TroopRosterElement> _capturedHeroes;

        private List<TroopRosterElement> _freedHeroes;

        private List<TroopRosterElement> _helpedHeroes;

        // The menus open when the encounter began; the ones opened later are the encounter's.
        private int _menuCount;

        public static PlayerEncounter Current { get; set; }

        public static MapEvent Battle => Current?._mapEvent ?? MapEvent.PlayerMapEvent;

        public static PartyBase EncounteredParty => Current?._encounteredParty;

        public static Settlement EncounterSettlement => Current?.EncounterSettlementAux;

        public static LocationEncounter LocationEncounter { get; set; }

        public static bool InsideSettlement => Current != null && Current.IsInsideSettlement;

        public static bool LeaveEncounter { get; set; }

        public PlayerEncounterState EncounterState
        {
            get { return _mapEventState; }
            private set { _mapEventState = value; }
        }

        public Settlement EncounterSettlementAux { get; set; }

        public bool IsInsideSettlement { get; set; }

        public float ProtectionTime { get; private set; }

        public static void Start()
        {
            Current = new PlayerEncounter { _menuCount = Campaign.Current.GameMenuManager.MenuCount };
            LeaveEncounter = false;
        }

        public static void Init()
        {
            if (Current == null)
            {
                Start();
            }
            Current._mapEvent = MapEvent.PlayerMapEvent;
        }

        // The encounter goes on with other parties, from the menu it is restarted in.
        public static void RestartPlayerEncounter(PartyBase defenderParty, PartyBase attackerParty, bool forcePlayerOutFromSettlement = true)
        {
            Start();
            Current._menuCount--;
            LocationEncounter = null;
            Current.SetupFields(attackerParty, defenderParty);
        }

        // The encounter ends and the menus it opened close.
        public static void Finish(bool forcePlayerOutFromSettlement = true)
        {
            PlayerEncounter encounter = Current;
            if (Current != null && forcePlayerOutFromSettlement)
            {
                Current.IsInsideSettlement = false;
            }
            Current = null;
            LocationEncounter = null;
            if (encounter != null)
            {
                Campaign.Current.GameMenuManager.ExitToMenuCount(encounter._menuCount);
            }
        }

        // The main party joins the encountered party's battle (or the player's) on that side.
        public static void JoinBattle(BattleSideEnum side)
        {
            MapEvent battle = EncounteredParty?.MapEvent ?? Battle;
            if (battle != null)
            {
                PartyBase.MainParty.MapEventSide = battle.GetMapEventSide(side);
            }
            Init();
        }

        // The encounter's attacker attacks the party met; the encounter takes that battle.
        public static void StartBattle()
        {
            StartBattleAction.Apply(Current._attackerParty, Current._defenderParty);
            Init();
        }

        public static void SetMeetingDone()
        {
            if (Current != null)
            {
                Current._meetingDone = true;
            }
        }

        public static void ProtectPlayerSide(float hoursToProtect = 1f)
        {
            if (Current != null)
            {
                Current.ProtectionTime = hoursToProtect;
            }
        }

        public static void EnterSettlement()
        {
            if (Current != null)
            {
                Current.IsInsideSettlement = true;
            }
        }

        public static void LeaveSettlement()
        {
            if (Current != null)
            {
                Current.IsInsideSettlement = false;
            }

            // The settlement's locations are emptied; their characters are placed again on the next visit.
            foreach (Location location in EncounterSettlement?.LocationComplex?.Locations ?? new List<Location>())
            {
                location.GetCharacterList().ToList().ForEach(location.RemoveLocationCharacter);
            }
            LocationEncounter = null;
            Campaign.Current.GameMenuManager.PreviousLocation = null;
        }

        public void SetupFields(PartyBase attackerParty, PartyBase defenderParty)
        {
            _attackerParty = attackerParty;
            _defenderParty = defenderParty;
            _encounteredParty = defenderParty;
            EncounterSettlementAux = defenderParty?.Settlement;
        }

        // The battle scene of the map patch the battle is on: the one the host's scene list gives
        // for the patch's index (a settlement's own scene for a battle at it).
        public static string GetBattleSceneForMapPatch(MapPatchData mapPatch)
        {
            if (Battle?.MapEventSettlement != null)
            {
                return Battle.MapEventSettlement.StringId;
            }
            foreach (SingleplayerBattleSceneData scene in GameSceneDataManager.Instance.SingleplayerBattleScenes)
            {
                if (scene.MapIndices.Contains(mapPatch.SceneIndex))
                {
                    return scene.SceneID;
                }
            }
            return "battle_terrain_a";
        }

        // The host's encounter goes step by step each frame until a step waits for the player:
        // the meeting, the battle's result, then the victory, captured and freed heroes and loot.
        public static void Update()
        {
            while (Current != null && Current._mapEventState != PlayerEncounterState.End)
            {
                PlayerEncounterState state = Current._mapEventState;
                Current._stateHandled = false;
                Current.DoStep(state);
                if (Current == null || (Current._mapEventState == state && !Current._stateHandled))
                {
                    return;
                }
            }
        }

        private void DoStep(PlayerEncounterState state)
        {
            switch (state)
            {
                case PlayerEncounterState.Begin:
                    // A meeting is held with a party on the map, not with a settlement.
                    if (_meetingDone || _encounteredParty?.MobileParty == null)
                    {
                        _mapEventState = PlayerEncounterState.Wait;
                    }
                    else
                    {
                        DoMeetingInternal();
                    }
                    break;
                case PlayerEncounterState.Wait:
                    if (Battle != null && Battle.IsFinished)
                    {
                        _mapEventState = Battle.WinningSide == Battle.PlayerSide ? PlayerEncounterState.PlayerVictory : PlayerEncounterState.PlayerTotalDefeat;
                    }
                    break;
                case PlayerEncounterState.PlayerVictory:
                    DoPlayerVictory();
                    break;
                case PlayerEncounterState.PlayerTotalDefeat:
                    DoPlayerDefeat();
                    break;
                case PlayerEncounterState.CaptureHeroes:
                    DoCaptureHeroes();
                    break;
                case PlayerEncounterState.FreeHeroes:
                    DoFreeHeroes();
                    break;
                case PlayerEncounterState.LootParty:
                    DoLootParty();
                    break;
                case PlayerEncounterState.LootInventory:
                    DoLootInventory();
                    break;
                default:
                    _mapEventState = PlayerEncounterState.End;
                    break;
            }
        }

        private void DoMeetingInternal()
        {
            _meetingDone = true;
            _mapEventState = PlayerEncounterState.Wait;
            GameMenu.ActivateGameMenu("encounter");
        }

        private void DoPlayerVictory()
        {
            _stateHandled = true;
            _mapEventState = PlayerEncounterState.CaptureHeroes;
        }

        // The player's side is beaten: the player leaves the broken party, the winners' leading
        // party takes the player prisoner, and the encounter ends before the captivity menu opens.
        private void DoPlayerDefeat()
        {
            PartyBase.MainParty.MemberRoster.RemoveTroop(CharacterObject.PlayerCharacter);
            TakePrisonerAction.Apply(Battle.Winner.LeaderParty, Hero.MainHero);
            Finish();
            GameMenu.ActivateGameMenu("taken_prisoner");
            _stateHandled = true;
            _mapEventState = PlayerEncounterState.End;
        }

        // One captured hero at a time is taken prisoner, from the prisoners the player's party got
        // as its share of the loot.
        private void DoCaptureHeroes()
        {
            _capturedHeroes = _capturedHeroes ?? _mapEvent.GetPrisonerRosterReceivingLootShare(PartyBase.MainParty).RemoveIf(e => e.Character.IsHero).ToList();
            if (_capturedHeroes.Count == 0)
            {
                _mapEventState = PlayerEncounterState.FreeHeroes;
                return;
            }
            TakePrisonerAction.Apply(PartyBase.MainParty, _capturedHeroes[_capturedHeroes.Count - 1].Character.HeroObject);
            _capturedHeroes.RemoveAt(_capturedHeroes.Count - 1);
            _stateHandled = true;
        }

        // The heroes freed from the losers' prisoners are released.
        private void DoFreeHeroes()
        {
            _freedHeroes = _freedHeroes ?? _mapEvent.GetMemberRosterReceivingLootShare(PartyBase.MainParty).RemoveIf(e => e.Character.IsHero).ToList();
            _helpedHeroes = _helpedHeroes ?? new List<TroopRosterElement>();
            foreach (TroopRosterElement freed in _freedHeroes)
            {
                EndCaptivityAction.ApplyByReleasedAfterBattle(freed.Character.HeroObject);
            }
            _stateHandled = true;
            _mapEventState = PlayerEncounterState.LootParty;
        }

        // The freed troops and the prisoners of the player's share join the main party.
        private void DoLootParty()
        {
            PartyBase.MainParty.MemberRoster.Add(_mapEvent.GetMemberRosterReceivingLootShare(PartyBase.MainParty));
            PartyBase.MainParty.PrisonRoster.Add(_mapEvent.GetPrisonerRosterReceivingLootShare(PartyBase.MainParty));
            _stateHandled = true;
            _mapEventState = PlayerEncounterState.LootInventory;
        }

        // The items of the player's share are offered on the loot screen; a won assault ends the
        // encounter and the taken settlement's menu opens.
        private void DoLootInventory()
        {
            ItemRoster items = _mapEvent.GetItemRosterReceivingLootShare(PartyBase.MainParty);
            if (items.Count > 0)
            {
                InventoryManager.OpenScreenAsLoot(new Dictionary<PartyBase, ItemRoster> { { PartyBase.MainParty, items } });
            }
            if (_mapEvent.IsSiegeAssault && _mapEvent.PlayerSide == BattleSideEnum.Attacker)
            {
                Finish();
                GameMenu.ActivateGameMenu("menu_settlement_taken");
            }
            _stateHandled = true;
            _mapEventState = PlayerEncounterState.End;
        }
    }
}
