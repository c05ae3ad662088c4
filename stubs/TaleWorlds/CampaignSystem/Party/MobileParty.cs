// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Map;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem.Party
{
    public class MobileParty : MBObjectBase, IMapPoint
    {
        private TextObject _name = TextObject.Empty;
        private PartyComponent _partyComponent;
        private Army _army;
        private CampaignTime _disorganizedUntil;

        public MobileParty()
        {
            Party = new PartyBase(this);
            Ai = new MobilePartyAi(this);
            CampaignObjectManager.Current.AddMobileParty(this);
        }

        public MobileParty(string stringId)
            : this()
        {
            StringId = stringId;
        }

        public static MobileParty MainParty { get; set; }

        public static MBReadOnlyList<MobileParty> All => CampaignObjectManager.Current.MobileParties;

        public static MBReadOnlyList<MobileParty> AllBanditParties => All.Where(p => p.IsBandit).ToMBList();

        public TextObject Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public PartyBase Party { get; }

        public MobilePartyAi Ai { get; }

        public PartyComponent PartyComponent
        {
            get => _partyComponent;
            set
            {
                _partyComponent = value;
                if (value != null)
                {
                    value.MobileParty = this;
                }
            }
        }

        public CaravanPartyComponent CaravanPartyComponent => _partyComponent as CaravanPartyComponent;

        public WarPartyComponent WarPartyComponent => _partyComponent as WarPartyComponent;

        public Hero LeaderHero { get; set; }

        public Clan ActualClan => _partyComponent?.Clan ?? LeaderHero?.Clan;

        public IFaction MapFaction => ActualClan?.MapFaction;

        public Vec2 Position2D { get; set; }

        public PathFaceRecord CurrentNavigationFace => Campaign.Current?.MapSceneWrapper?.GetFaceIndex(Position2D) ?? PathFaceRecord.NullFaceRecord;

        public float Speed => Campaign.Current.Models.PartySpeedModel.CalculateFinalSpeed(this, Campaign.Current.Models.PartySpeedModel.CalculateBaseSpeed(this)).ResultNumber;

        public bool IsActive { get; set; } = true;

        public bool IsVisible { get; set; } = true;

        public bool IsMainParty => this == MainParty;

        public bool IsLordParty => _partyComponent is WarPartyComponent;

        public bool IsCaravan => _partyComponent is CaravanPartyComponent;

        public bool IsMilitia => _partyComponent is MilitiaPartyComponent;

        public bool IsBandit { get; set; }

        public bool IsGarrison { get; set; }

        public bool IsVillager { get; set; }

        public bool IsDisbanding { get; set; }

        public bool IsDisorganized => _disorganizedUntil > CampaignTime.Now;

        public TroopRoster MemberRoster => Party.MemberRoster;

        public TroopRoster PrisonRoster => Party.PrisonRoster;

        public ItemRoster ItemRoster { get; } = new ItemRoster();

        public float PartySizeRatio => Party.PartySizeLimit <= 0 ? 0f : MemberRoster.TotalManCount / (float)Party.PartySizeLimit;

        // A party in an army is among that army's parties.
        public Army Army
        {
            get => _army;
            set
            {
                _army?.Parties.Remove(this);
                _army = value;
                if (value != null && !value.Parties.Contains(this))
                {
                    value.Parties.Add(this);
                }
            }
        }

        public Settlement CurrentSettlement { get; set; }

        public Settlement HomeSettlement => _partyComponent?.HomeSettlement;

        public Settlement TargetSettlement { get; set; }

        public MobileParty TargetParty { get; set; }

        public AiBehavior DefaultBehavior { get; set; }

        public Vec2 AiBehaviorTarget { get; set; }

        public MapEvent MapEvent => Party.MapEvent;

        public MapEventSide MapEventSide
        {
            get => Party.MapEventSide;
            set => Party.MapEventSide = value;
        }

        public BesiegerCamp BesiegerCamp { get; set; }

        public SiegeEvent SiegeEvent => BesiegerCamp?.SiegeEvent ?? CurrentSettlement?.SiegeEvent;

        public Settlement BesiegedSettlement => BesiegerCamp?.SiegeEvent?.BesiegedSettlement;

        /// <summary>
        /// Every one of these role getters returns the party leader; in the game, EffectiveScout,
        /// EffectiveEngineer, EffectiveQuartermaster and EffectiveSurgeon return the hero assigned
        /// to that party role when one is set, and fall back to the leader only when none is.
        /// </summary>
        public Hero EffectiveScout
        {
            get
            {
                return LeaderHero;
            }
        }

        public Hero EffectiveEngineer
        {
            get
            {
                return LeaderHero;
            }
        }

        public Hero EffectiveQuartermaster
        {
            get
            {
                return LeaderHero;
            }
        }

        public Hero EffectiveSurgeon
        {
            get
            {
                return LeaderHero;
            }
        }

        public static LocatableSearchData<MobileParty> StartFindingLocatablesAroundPosition(Vec2 position, float radius)
        {
            return new LocatableSearchData<MobileParty>(All.Where(p => p.Position2D.Distance(position) <= radius).ToList());
        }

        public static MobileParty FindNextLocatable(ref LocatableSearchData<MobileParty> data)
        {
            if (data.Found == null || data.Index >= data.Found.Count)
            {
                return null;
            }
            MobileParty party = data.Found[data.Index];
            data.Index++;
            return party;
        }

        /// <summary>
        /// This stub ignores both radii and puts the party exactly on position. It gives each
        /// template stack the midpoint of its bounds, so MinValue 2 and MaxValue 5 give 3 by
        /// integer division. The game instead spreads spawns around the position and rolls each
        /// stack's count between its bounds.
        /// </summary>
        public void InitializeMobilePartyAroundPosition(PartyTemplateObject pt, Vec2 position, float spawnRadius, float minSpawnRadius = 0f)
        {
            Position2D = position;
            if (pt == null)
            {
                return;
            }
            foreach (PartyTemplateStack stack in pt.Stacks)
            {
                MemberRoster.AddToCounts(stack.Character, (stack.MinValue + stack.MaxValue) / 2);
            }
        }

        // The power of the party's (or its army's) healthy troops, as the military power model rates them.
        public float GetTotalStrengthWithFollowers(bool includeNonAttachedArmyMembers = true)
        {
            // includeNonAttachedArmyMembers is ignored here, so an army leader always sums every
            // party in Army.Parties; the game counts army members that have not yet attached only
            // when the flag is true.
            if (Army != null && Army.LeaderParty == this)
            {
                return Army.Parties.Sum(p => p.GetStrength());
            }
            return GetStrength();
        }

        private float GetStrength()
        {
            MilitaryPowerModel model = Campaign.Current.Models.MilitaryPowerModel;
            return MemberRoster.Sum(e => (e.Number - e.WoundedNumber) * model.GetTroopPower(e.Character, BattleSideEnum.None, MapEvent.PowerCalculationContext.Default, 0f));
        }

        // After a battle the impairment model may leave the party disorganized for a while.
        internal void SetDisorganized()
        {
            PartyImpairmentModel model = Campaign.Current.Models.PartyImpairmentModel;
            if (model.CanGetDisorganized(Party))
            {
                _disorganizedUntil = CampaignTime.Now + CampaignTime.Hours(model.GetDisorganizedStateDuration(this));
            }
        }

        // The party's hourly march: a party ordered to besiege goes to the settlement's gate at its
        // speed and there lays the siege of an enemy settlement, or joins the siege its side laid.
        // A party disorganized by a battle regroups first.
        internal void HourlyMove()
        {
            // This stub moves the party in a straight line toward GatePosition, one Speed's worth
            // per call, and lays or joins the siege on the same call it arrives; in the game,
            // parties route over the navigation mesh.
            Settlement settlement = TargetSettlement;
            if (IsMainParty || DefaultBehavior != AiBehavior.BesiegeSettlement || settlement == null || BesiegerCamp != null || MapEvent != null || IsDisorganized)
            {
                return;
            }
            if (CurrentSettlement != null)
            {
                LeaveSettlementAction.ApplyForParty(this);
            }
            Vec2 toGate = settlement.GatePosition - Position2D;
            float speed = Speed;
            bool arrived = toGate.Length <= speed;
            Position2D = arrived ? settlement.GatePosition : Position2D + toGate * (speed / toGate.Length);
            if (!arrived)
            {
                return;
            }
            if (settlement.SiegeEvent == null && FactionManager.IsAtWarAgainstFaction(MapFaction, settlement.MapFaction))
            {
                new SiegeEvent(settlement, this);
            }
            else if (settlement.SiegeEvent != null && settlement.SiegeEvent.CanPartyJoinSide(Party, BattleSideEnum.Attacker))
            {
                BesiegerCamp = settlement.SiegeEvent.BesiegerCamp;
                BesiegerCamp.Parties.Add(this);
                System.Console.WriteLine("[siege] " + Name + " joins the siege of " + settlement.Name);
            }
        }

        public bool HasPerk(PerkObject perk, bool checkSecondaryRole = false)
        {
            // checkSecondaryRole is ignored and only the leader's perk is read; the game asks the
            // hero who holds the perk's primary party role, or its secondary role when the flag is
            // set.
            return LeaderHero != null && LeaderHero.GetPerkValue(perk);
        }

        public int AddElementToMemberRoster(CharacterObject element, int numberToAdd, bool insertAtFront = false)
        {
            return Party.AddElementToMemberRoster(element, numberToAdd, insertAtFront);
        }

        public void ChangePartyLeader(Hero newLeader)
        {
            LeaderHero = newLeader;
            if (newLeader != null)
            {
                newLeader.PartyBelongedTo = this;
            }
        }

        // A world file's party: its leader (a lord's war party), position, settlement and troops.
        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            LeaderHero = objectManager.ReadObjectReferenceFromXml<Hero>("leader", node) ?? LeaderHero;
            Name = new TextObject(node.Attributes?["name"]?.Value ?? (LeaderHero != null ? LeaderHero.Name + "'s Party" : StringId));
            IsBandit = node.Attributes?["is_bandit"]?.Value?.ToLowerInvariant() == "true";
            float.TryParse(node.Attributes?["posX"]?.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float x);
            float.TryParse(node.Attributes?["posY"]?.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float y);
            Position2D = new Vec2(x, y);
            CurrentSettlement = objectManager.ReadObjectReferenceFromXml<Settlement>("settlement", node) ?? CurrentSettlement;
            Clan clan = objectManager.ReadObjectReferenceFromXml<Clan>("clan", node);
            if (IsBandit && clan != null)
            {
                PartyComponent = new BanditPartyComponent(CurrentSettlement?.Hideout, clan, false);
            }
            if (node.Attributes?["is_caravan"]?.Value == "true")
            {
                PartyComponent = new CaravanPartyComponent(CurrentSettlement, CurrentSettlement?.Owner);
            }
            if (LeaderHero != null)
            {
                PartyComponent = new WarPartyComponent(LeaderHero.Clan, LeaderHero);
                LeaderHero.PartyBelongedTo = this;
                MemberRoster.AddToCounts(LeaderHero.CharacterObject, 1, true);
            }
            foreach (XmlNode troop in node.SelectNodes("MemberRoster/Troop"))
            {
                CharacterObject character = objectManager.ReadObjectReferenceFromXml<CharacterObject>("id", troop);
                MemberRoster.AddToCounts(character, int.TryParse(troop.Attributes?["count"]?.Value, out int count) ? count : 1);
            }
            foreach (XmlNode troop in node.SelectNodes("PrisonRoster/Troop"))
            {
                PrisonRoster.AddToCounts(objectManager.ReadObjectReferenceFromXml<CharacterObject>("id", troop), int.TryParse(troop.Attributes?["count"]?.Value, out int count) ? count : 1);
            }
            foreach (XmlNode item in node.SelectNodes("ItemRoster/Item"))
            {
                ItemRoster.AddToCounts(objectManager.ReadObjectReferenceFromXml<ItemObject>("id", item), int.TryParse(item.Attributes?["count"]?.Value, out int count) ? count : 1);
            }
        }

        public override string ToString()
        {
            return Name.ToString();
        }
    }
}
