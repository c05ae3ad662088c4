// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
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

        public TextObject Name { get; set; } = TextObject.Empty;

        public Clan RulingClan { get; set; }

        public Hero Leader => RulingClan?.Leader;

        public Banner Banner { get; set; }

        public CultureObject Culture { get; set; }

        public IFaction MapFaction => this;

        public bool IsBanditFaction => false;

        public bool IsEliminated { get; set; }

        public bool IsKingdomFaction => true;

        public bool IsClan => false;

        public List<IFaction> FactionsAtWarWith { get; } = new List<IFaction>();

        public List<object> UnresolvedDecisions { get; } = new List<object>();

        public MBReadOnlyList<Clan> Clans => Clan.All.Where(c => c.Kingdom == this).ToMBList();

        public MBReadOnlyList<Settlement> Settlements => Clans.SelectMany(c => c.Settlements).ToMBList();

        public void CreateArmy(Hero armyLeader, Settlement targetSettlement, Army.ArmyTypes selectedArmyType)
        {
            MobileParty leaderParty = armyLeader?.PartyBelongedTo;
            if (leaderParty == null)
            {
                return;
            }
            leaderParty.Army = new Army(this, leaderParty, selectedArmyType) { AiBehaviorObject = targetSettlement };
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
