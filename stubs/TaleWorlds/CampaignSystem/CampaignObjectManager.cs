// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem
{
    /// <summary>
    /// Without a running campaign, Current returns a loose manager, and TakeLoose hands that
    /// collection over and starts an empty one. Add methods skip items already present. The alive,
    /// dead and faction views build a new list on each read.
    /// </summary>
    public class CampaignObjectManager
    {
        private static CampaignObjectManager _loose = new CampaignObjectManager();

        private readonly MBList<Hero> _heroes = new MBList<Hero>();
        private readonly MBList<Clan> _clans = new MBList<Clan>();
        private readonly MBList<Kingdom> _kingdoms = new MBList<Kingdom>();
        private readonly MBList<Settlement> _settlements = new MBList<Settlement>();
        private readonly MBList<MobileParty> _mobileParties = new MBList<MobileParty>();

        public static CampaignObjectManager Current => Campaign.Current?.CampaignObjectManager ?? _loose;

        public MBReadOnlyList<Hero> AllHeroes => _heroes;

        public MBReadOnlyList<Hero> AliveHeroes => _heroes.Where(h => h.IsAlive && !h.IsDisabled).ToMBList();

        public MBReadOnlyList<Hero> DeadOrDisabledHeroes => _heroes.Where(h => !h.IsAlive || h.IsDisabled).ToMBList();

        public MBReadOnlyList<Clan> Clans => _clans;

        public MBReadOnlyList<Kingdom> Kingdoms => _kingdoms;

        public MBReadOnlyList<IFaction> Factions => _clans.Cast<IFaction>().Concat(_kingdoms.Cast<IFaction>()).ToMBList();

        public MBReadOnlyList<Settlement> Settlements => _settlements;

        public MBReadOnlyList<MobileParty> MobileParties => _mobileParties;

        internal static CampaignObjectManager TakeLoose()
        {
            CampaignObjectManager manager = _loose;
            _loose = new CampaignObjectManager();
            return manager;
        }

        public void AddHero(Hero hero) => AddOnce(_heroes, hero);

        public void AddClan(Clan clan) => AddOnce(_clans, clan);

        public void AddKingdom(Kingdom kingdom) => AddOnce(_kingdoms, kingdom);

        public void AddSettlement(Settlement settlement) => AddOnce(_settlements, settlement);

        public void AddMobileParty(MobileParty party) => AddOnce(_mobileParties, party);

        public void RemoveMobileParty(MobileParty party) => _mobileParties.Remove(party);

        private static void AddOnce<T>(List<T> list, T item)
        {
            if (!list.Contains(item))
            {
                list.Add(item);
            }
        }
    }
}
