// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using TaleWorlds.CampaignSystem.Map;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem.Settlements
{
    public class Settlement : MBObjectBase, IMapPoint
    {
        public enum SiegeState
        {
            OnTheWalls,
            InTheLordsHall,
            Invalid
        }

        private Clan _ownerClan;
        private Town _town;
        private Village _village;
        private Hideout _hideout;

        public Settlement()
        {
            Party = new PartyBase(this);
            CampaignObjectManager.Current.AddSettlement(this);
        }

        public Settlement(string stringId)
            : this()
        {
            StringId = stringId;
        }

        public static MBReadOnlyList<Settlement> All => CampaignObjectManager.Current.Settlements;

        public static Settlement CurrentSettlement => MobileParty.MainParty?.CurrentSettlement ?? TaleWorlds.CampaignSystem.Encounters.PlayerEncounter.EncounterSettlement;

        public TextObject Name { get; set; } = TextObject.Empty;

        public CultureObject Culture { get; set; }

        public Vec2 Position2D { get; set; }

        public Vec2 GatePosition { get; set; }

        public PartyBase Party { get; }

        public Clan OwnerClan
        {
            get
            {
                return _ownerClan;
            }
            set
            {
                _ownerClan = value;
            }
        }

        public Hero Owner => _ownerClan?.Leader;

        public IFaction MapFaction => _ownerClan?.MapFaction;

        public Town Town
        {
            get => _town;
            set => _town = Attach(value);
        }

        public Village Village
        {
            get => _village;
            set => _village = Attach(value);
        }

        public Hideout Hideout
        {
            get => _hideout;
            set => _hideout = Attach(value);
        }

        public bool IsTown => _town != null && !_town.IsCastle;

        public bool IsCastle => _town != null && _town.IsCastle;

        public bool IsFortification => _town != null;

        public bool IsVillage => _village != null;

        public bool IsHideout => _hideout != null;

        public float Militia { get; set; }

        public MilitiaPartyComponent MilitiaPartyComponent { get; set; }

        public SiegeEvent SiegeEvent { get; set; }

        public SiegeState CurrentSiegeState { get; set; } = SiegeState.OnTheWalls;

        public bool IsUnderSiege => SiegeEvent != null;

        public bool IsUnderRaid { get; set; }

        public bool IsStarving
        {
            get
            {
                return _town != null && _town.FoodStocks <= 0f;
            }
        }

        public CampaignTime LastThreatTime { get; set; }

        public ItemRoster ItemRoster { get; } = new ItemRoster();

        public LocationComplex LocationComplex { get; set; }

        public MBList<Hero> Notables { get; } = new MBList<Hero>();

        public MBReadOnlyList<Hero> HeroesWithoutParty => CampaignObjectManager.Current.AliveHeroes.Where(h => h.CurrentSettlement == this && h.PartyBelongedTo == null).ToMBList();

        public MBReadOnlyList<MobileParty> Parties => CampaignObjectManager.Current.MobileParties.Where(p => p.CurrentSettlement == this).ToMBList();

        public MBReadOnlyList<Village> BoundVillages => All.Where(s => s.Village != null && s.Village.Bound == this).Select(s => s.Village).ToMBList();

        public static Settlement Find(string idString)
        {
            return All.FirstOrDefault(s => s.StringId == idString);
        }

        public static IEnumerable<Settlement> FindAll(Func<Settlement, bool> predicate)
        {
            return All.Where(predicate);
        }

        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            Name = new TextObject(node.Attributes?["name"]?.Value ?? StringId);
            OwnerClan = objectManager.ReadObjectReferenceFromXml<Clan>("owner", node) ?? OwnerClan;
            Culture = objectManager.ReadObjectReferenceFromXml<CultureObject>("culture", node) ?? Culture;
            Position2D = new Vec2(ReadFloat(node, "posX"), ReadFloat(node, "posY"));
            GatePosition = node.Attributes?["gate_posX"] != null ? new Vec2(ReadFloat(node, "gate_posX"), ReadFloat(node, "gate_posY")) : Position2D;
            foreach (XmlNode component in node.SelectNodes("Components/*"))
            {
                if (component.Name == "Town")
                {
                    Town = new Town
                    {
                        IsCastle = component.Attributes?["is_castle"]?.Value?.ToLowerInvariant() == "true",
                        WallLevel = int.TryParse(component.Attributes?["level"]?.Value, out int level) ? level : 1,
                        BackgroundMeshName = component.Attributes?["background_mesh"]?.Value ?? ""
                    };
                }
                else if (component.Name == "Village")
                {
                    Village = new Village
                    {
                        Bound = objectManager.ReadObjectReferenceFromXml<Settlement>("bound", component),
                        Hearth = component.Attributes?["hearth"] != null ? ReadFloat(component, "hearth") : 200f,
                        BackgroundMeshName = component.Attributes?["background_mesh"]?.Value ?? ""
                    };
                }
                else if (component.Name == "Hideout")
                {
                    Hideout = new Hideout { BackgroundMeshName = component.Attributes?["background_mesh"]?.Value ?? "" };
                }
            }
            XmlNodeList locations = node.SelectNodes("Locations/Location");
            if (locations.Count > 0)
            {
                LocationComplex = new LocationComplex();
                foreach (XmlNode location in locations)
                {
                    var sceneNames = new List<string>();
                    for (int i = 0; ; i++)
                    {
                        string scene = location.Attributes?[i == 0 ? "scene_name" : "scene_name_" + i]?.Value;
                        if (scene == null)
                        {
                            break;
                        }
                        sceneNames.Add(scene);
                    }
                    string id = location.Attributes?["id"]?.Value;
                    LocationComplex.AddLocation(new Location(id, new TextObject(location.Attributes?["name"]?.Value ?? id), sceneNames.ToArray()));
                }
            }
        }

        public override string ToString()
        {
            return Name.ToString();
        }

        private static float ReadFloat(XmlNode node, string attributeName)
        {
            return float.TryParse(node.Attributes?[attributeName]?.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : 0f;
        }

        private T Attach<T>(T component) where T : SettlementComponent
        {
            if (component != null)
            {
                component.Settlement = this;
            }
            return component;
        }
    }
}
