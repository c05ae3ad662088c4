// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    public class Clan : MBObjectBase, IFaction
    {
        private Banner _banner = new Banner(null);

        public Clan()
        {
            CampaignObjectManager.Current.AddClan(this);
        }

        public Clan(string stringId)
            : this()
        {
            StringId = stringId;
        }

        public static MBReadOnlyList<Clan> All => CampaignObjectManager.Current.Clans;

        public static IEnumerable<Clan> BanditFactions => All.Where(c => c.IsBanditFaction);

        public static Clan PlayerClan { get; set; }

        public static Clan Find(string stringId) => All.FirstOrDefault(c => c.StringId == stringId);

        public TextObject Name { get; set; } = TextObject.Empty;

        public Hero Leader { get; private set; }

        public Banner Banner
        {
            get
            {
                return _banner;
            }
            set
            {
                _banner = value;
            }
        }

        public CultureObject Culture { get; set; }

        public Kingdom Kingdom { get; set; }

        public IFaction MapFaction => (IFaction)Kingdom ?? this;

        public bool IsBanditFaction { get; set; }

        public bool IsMinorFaction { get; set; }

        public bool IsClanTypeMercenary { get; set; }

        public bool IsUnderMercenaryService { get; set; }

        public bool IsEliminated { get; set; }

        public bool IsKingdomFaction => false;

        public bool IsClan => true;

        public int Tier { get; set; } = 1;

        public float Renown { get; set; }

        public int Gold => Leader?.Gold ?? 0;

        public Vec2 InitialPosition { get; set; }

        public PartyTemplateObject DefaultPartyTemplate { get; set; }

        public int CompanionLimit { get; set; } = 3;

        public List<IFaction> FactionsAtWarWith { get; } = new List<IFaction>();

        public MBReadOnlyList<Hero> Heroes => CampaignObjectManager.Current.AllHeroes.Where(h => h.Clan == this).ToMBList();

        public MBReadOnlyList<Hero> Lords => Heroes.Where(h => h.IsLord).ToMBList();

        public MBList<Hero> Companions { get; } = new MBList<Hero>();

        public MBList<CharacterObject> MinorFactionCharacterTemplates { get; } = new MBList<CharacterObject>();

        public MBReadOnlyList<Settlement> Settlements => CampaignObjectManager.Current.Settlements.Where(s => s.OwnerClan == this).ToMBList();

        public MBReadOnlyList<Town> Fiefs => Settlements.Where(s => s.Town != null).Select(s => s.Town).ToMBList();

        public MBReadOnlyList<WarPartyComponent> WarPartyComponents => CampaignObjectManager.Current.MobileParties.Select(p => p.PartyComponent).OfType<WarPartyComponent>().Where(c => c.Clan == this).ToMBList();

        public void SetLeader(Hero leader)
        {
            Leader = leader;
        }

        /// <summary>
        /// This stub adds any value, negative included, ignores shouldNotify and never changes
        /// Tier; the game adds only positive values, recomputes the clan tier and raises Tier when
        /// the new tier is higher.
        /// </summary>
        public void AddRenown(float value, bool shouldNotify = true)
        {
            Renown += value;
        }

        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            Name = new TextObject(node.Attributes?["name"]?.Value ?? StringId);
            Culture = objectManager.ReadObjectReferenceFromXml<CultureObject>("culture", node) ?? Culture;
            Kingdom = objectManager.ReadObjectReferenceFromXml<Kingdom>("super_faction", node) ?? Kingdom;
            DefaultPartyTemplate = objectManager.ReadObjectReferenceFromXml<PartyTemplateObject>("default_party_template", node) ?? DefaultPartyTemplate;
            Hero owner = objectManager.ReadObjectReferenceFromXml<Hero>("owner", node);
            if (owner != null)
            {
                SetLeader(owner);
            }
            string bannerKey = node.Attributes?["banner_key"]?.Value;
            if (bannerKey != null)
            {
                Banner = new Banner(bannerKey);
            }
            if (int.TryParse(node.Attributes?["tier"]?.Value, out int tier))
            {
                Tier = tier;
            }
            IsBanditFaction = ReadBool(node, "is_bandit");
            IsMinorFaction = ReadBool(node, "is_minor_faction");
            IsClanTypeMercenary = ReadBool(node, "is_clan_type_mercenary");
            foreach (XmlNode template in node.SelectNodes("minor_faction_character_templates/template"))
            {
                MinorFactionCharacterTemplates.Add(objectManager.ReadObjectReferenceFromXml<CharacterObject>("name", template));
            }
            if (float.TryParse(node.Attributes?["initial_posX"]?.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                && float.TryParse(node.Attributes?["initial_posY"]?.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
            {
                InitialPosition = new Vec2(x, y);
            }
        }

        public bool IsAtWarWith(IFaction other)
        {
            return FactionManager.IsAtWarAgainstFaction(MapFaction, other?.MapFaction);
        }

        public override string ToString()
        {
            return Name.ToString();
        }

        private static bool ReadBool(XmlNode node, string attributeName)
        {
            return node.Attributes?[attributeName]?.Value?.ToLowerInvariant() == "true";
        }
    }
}
