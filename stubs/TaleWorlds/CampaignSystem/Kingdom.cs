// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    public class Kingdom : MBObjectBase, IFaction
    {
        private Clan _rulingClan;
        private Hero _owner;

        public Kingdom()
        {
            CampaignObjectManager.Current.AddKingdom(this);
        }

        public Kingdom(string stringId)
            : this()
        {
            StringId = stringId;
        }

        public static MBReadOnlyList<Kingdom> All => CampaignObjectManager.Current.Kingdoms;

        public static Kingdom Find(string stringId) => All.FirstOrDefault(k => k.StringId == stringId);

        public TextObject Name { get; set; } = TextObject.Empty;

        public Clan RulingClan
        {
            get => _rulingClan ?? _owner?.Clan;
            set => _rulingClan = value;
        }

        public Hero Leader => RulingClan?.Leader;

        public Banner Banner { get; set; }

        public CultureObject Culture { get; set; }

        public IFaction MapFaction => this;

        public bool IsBanditFaction => false;

        public bool IsEliminated { get; set; }

        public bool IsKingdomFaction => true;

        public bool IsClan => false;

        public List<IFaction> FactionsAtWarWith { get; } = new List<IFaction>();

        public MBList<KingdomDecision> UnresolvedDecisions { get; } = new MBList<KingdomDecision>();

        /// <summary>
        /// Rebuilt from Clan.All on every read, so each call scans all clans and returns a new
        /// list, where the game keeps a cached clan list.
        /// </summary>
        public MBReadOnlyList<Clan> Clans => Clan.All.Where(c => c.Kingdom == this).ToMBList();

        /// <summary>
        /// Also rebuilt on each read, through Clans, so every call scans all clans and their
        /// settlements.
        /// </summary>
        public MBReadOnlyList<Settlement> Settlements => Clans.SelectMany(c => c.Settlements).ToMBList();

        public override void Deserialize(MBObjectManager objectManager, XmlNode node)
        {
            base.Deserialize(objectManager, node);
            Name = new TextObject(node.Attributes?["name"]?.Value ?? StringId);
            Culture = objectManager.ReadObjectReferenceFromXml<CultureObject>("culture", node) ?? Culture;
            _owner = objectManager.ReadObjectReferenceFromXml<Hero>("owner", node) ?? _owner;
            string bannerKey = node.Attributes?["banner_key"]?.Value;
            if (bannerKey != null)
            {
                Banner = new Banner(bannerKey);
            }
            foreach (XmlNode relationship in node.SelectNodes("relationships/relationship"))
            {
                if (relationship.Attributes?["isAtWar"]?.Value?.ToLowerInvariant() != "true")
                {
                    continue;
                }
                IFaction other = (IFaction)objectManager.ReadObjectReferenceFromXml<Kingdom>("kingdom", relationship) ?? objectManager.ReadObjectReferenceFromXml<Clan>("clan", relationship);
                FactionManager.DeclareWar(this, other);
            }
        }

        public void CreateArmy(Hero armyLeader, Settlement targetSettlement, Army.ArmyTypes selectedArmyType)
        {
            MobileParty leaderParty = armyLeader?.PartyBelongedTo;
            if (leaderParty == null)
            {
                return;
            }
            leaderParty.Army = new Army(this, leaderParty, selectedArmyType) { AiBehaviorObject = targetSettlement };
            foreach (MobileParty party in Campaign.Current.Models.ArmyManagementCalculationModel.GetMobilePartiesToCallToArmy(leaderParty))
            {
                leaderParty.Army.Parties.Add(party);
                party.Army = leaderParty.Army;
            }
        }

        public bool IsAtWarWith(IFaction other)
        {
            return FactionManager.IsAtWarAgainstFaction(this, other?.MapFaction);
        }

        public override string ToString()
        {
            return Name.ToString();
        }
    }
}
