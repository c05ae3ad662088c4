// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.Party
{
    public class PartyBase
    {
        private MapEventSide _mapEventSide;

        public PartyBase(MobileParty mobileParty)
        {
            MobileParty = mobileParty;
            MemberRoster = new TroopRoster(this);
            PrisonRoster = new TroopRoster(this);
        }

        public PartyBase(Settlement settlement)
        {
            Settlement = settlement;
            MemberRoster = new TroopRoster(this);
            PrisonRoster = new TroopRoster(this);
        }

        public static PartyBase MainParty => MobileParty.MainParty?.Party;

        public MobileParty MobileParty { get; }

        public Settlement Settlement { get; }

        public bool IsMobile => MobileParty != null;

        public bool IsSettlement => Settlement != null;

        public TextObject Name => IsMobile ? MobileParty.Name : Settlement?.Name;

        public Hero LeaderHero => MobileParty?.LeaderHero ?? Settlement?.Owner;

        public Hero Owner => LeaderHero;

        public IFaction MapFaction => IsMobile ? MobileParty.MapFaction : Settlement?.MapFaction;

        public TroopRoster MemberRoster { get; }

        public TroopRoster PrisonRoster { get; }

        public ItemRoster ItemRoster => IsMobile ? MobileParty.ItemRoster : Settlement?.ItemRoster;

        public int NumberOfAllMembers => MemberRoster.TotalManCount;

        public int PartySizeLimit => (int)Campaign.Current.Models.PartySizeLimitModel.GetPartyMemberSizeLimit(this).ResultNumber;

        public SiegeEvent SiegeEvent => IsMobile ? MobileParty.SiegeEvent : Settlement?.SiegeEvent;

        // A party set on a side is among that side's parties; its map event is that side's.
        public MapEventSide MapEventSide
        {
            get => _mapEventSide;
            set
            {
                _mapEventSide = value;
                if (value != null && !value.Parties.Exists(p => p.Party == this))
                {
                    value.Parties.Add(new MapEventParty(this));
                }
                if (this == MainParty)
                {
                    MapEvent.PlayerMapEvent = value?.MapEvent;
                    if (value != null)
                    {
                        value.MapEvent.PlayerSide = value.MissionSide;
                    }
                }
            }
        }

        public MapEvent MapEvent => _mapEventSide?.MapEvent;

        public BattleSideEnum Side => MapEventSide?.MissionSide ?? BattleSideEnum.None;

        public bool IsVisible { get; private set; } = true;

        public bool IsCameraFollowed { get; private set; }

        public bool IsVisualDirty { get; private set; }

        public int AddElementToMemberRoster(CharacterObject element, int numberToAdd, bool insertAtFront = false)
        {
            return MemberRoster.AddToCounts(element, numberToAdd, insertAtFront);
        }

        public void SetAsCameraFollowParty()
        {
            IsCameraFollowed = true;
        }

        /// <summary>
        /// Ignores mainPartySeeingRange. A settlement is always visible here, and a mobile party
        /// only copies its own IsVisible flag, whereas the game works visibility out from how far
        /// the main party can see.
        /// </summary>
        public void UpdateVisibilityAndInspected(float mainPartySeeingRange = 0f)
        {
            IsVisible = !IsMobile || MobileParty.IsVisible;
        }

        public void SetVisualAsDirty()
        {
            IsVisualDirty = true;
        }

        public override string ToString()
        {
            return Name?.ToString() ?? "";
        }
    }
}
