// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.CampaignSystem.Map;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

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
            Current = new PlayerEncounter();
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

        public static void RestartPlayerEncounter(PartyBase defenderParty, PartyBase attackerParty, bool forcePlayerOutFromSettlement = true)
        {
            Finish(forcePlayerOutFromSettlement);
            Start();
            Current.SetupFields(attackerParty, defenderParty);
        }

        public static void Finish(bool forcePlayerOutFromSettlement = true)
        {
            if (Current != null && forcePlayerOutFromSettlement)
            {
                Current.IsInsideSettlement = false;
            }
            Current = null;
            LocationEncounter = null;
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
            LocationEncounter = null;
        }

        public void SetupFields(PartyBase attackerParty, PartyBase defenderParty)
        {
            _attackerParty = attackerParty;
            _defenderParty = defenderParty;
            _encounteredParty = defenderParty;
            EncounterSettlementAux = defenderParty?.Settlement;
                }

        public static string GetBattleSceneForMapPatch(MapPatchData mapPatch)
        {
            return Battle?.MapEventSettlement?.StringId ?? "battle_terrain_a";
        }

        private void DoMeetingInternal()
        {
            _meetingDone = true;
            _mapEventState = PlayerEncounterState.Wait;
        }

        private void DoPlayerVictory()
        {
            _stateHandled = true;
            _mapEventState = PlayerEncounterState.CaptureHeroes;
        }

        private void DoCaptureHeroes()
        {
            _capturedHeroes = _capturedHeroes ?? new List<TroopRosterElement>();
            _capturedHeroes.Clear();
            _stateHandled = true;
            _mapEventState = PlayerEncounterState.FreeHeroes;
        }

        private void DoFreeHeroes()
        {
            _freedHeroes = _freedHeroes ?? new List<TroopRosterElement>();
            _helpedHeroes = _helpedHeroes ?? new List<TroopRosterElement>();
            _freedHeroes.Clear();
            _stateHandled = true;
            _mapEventState = PlayerEncounterState.LootParty;
        }

        private void DoLootParty()
        {
            _stateHandled = true;
            _mapEventState = PlayerEncounterState.LootInventory;
        }

        private void DoLootInventory()
        {
            _stateHandled = true;
            _mapEventState = PlayerEncounterState.End;
        }
    }
}
