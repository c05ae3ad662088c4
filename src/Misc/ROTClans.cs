/*
 * Maps named static properties to clans of the running campaign, each looked up by its fixed
 * string ID. Every property read goes through GetClanByID, which searches Campaign.Current.Clans
 * on a cache miss and stores each found clan in a shared static dictionary. Later reads of the
 * same ID are served from that dictionary. ResetCache empties it, so the next reads search the
 * current campaign again. IsEliminated lets callers pass a property straight in, because a clan
 * the campaign lacks comes back as null and counts as eliminated.
 */
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace ROT.Misc
{
    /// <summary>
    /// A static holder with no instance state. All the shared state is the _clans dictionary.
    /// Callers only read the properties and call IsEliminated or ResetCache.
    /// </summary>
    internal class ROTClans
    {
        /// <summary>
        /// Each property is expression-bodied, so no value is stored on the property itself. Every
        /// read calls GetClanByID again and returns either the cached clan or null when the current
        /// campaign has no clan with that StringId.
        /// </summary>
        public static Clan Rayder => GetClanByID("clan_sturgia_2");
        public static Clan Drahar => GetClanByID("clan_aserai_2");
        public static Clan Pono => GetClanByID("clan_khuzait_1");
        public static Clan SecondSons => GetClanByID("clan_khuzait_2");
        public static Clan Quarro => GetClanByID("clan_khuzait_3");

        //North
        public static Clan Royce => GetClanByID("clan_empire_north_1");
        /// <summary>
        /// The first successful read of an ID pays for a search over all campaign clans. Reads
        /// after that are a dictionary hit, until ResetCache runs.
        /// </summary>
        public static Clan Tully => GetClanByID("clan_empire_north_2");
        public static Clan Frey => GetClanByID("clan_empire_north_3");
        public static Clan Corbray => GetClanByID("clan_empire_north_4");
        public static Clan TullyBlackfish => GetClanByID("clan_empire_north_5");
        public static Clan Hunter => GetClanByID("clan_empire_north_6");
        public static Clan Mallister => GetClanByID("clan_empire_north_7");
        public static Clan Blackwood => GetClanByID("clan_empire_north_8");
        public static Clan Mooton => GetClanByID("clan_empire_north_9");

        //West
        public static Clan Tyrell => GetClanByID("clan_empire_west_1");
        public static Clan BaratheonRenly => GetClanByID("clan_empire_west_2");
        public static Clan BaratheonStannis => GetClanByID("clan_empire_west_3");
        public static Clan Buckler => GetClanByID("clan_empire_west_4");
        public static Clan Tarth => GetClanByID("clan_empire_west_5");
        public static Clan Velaryon => GetClanByID("clan_empire_west_6");
        public static Clan Footly => GetClanByID("clan_empire_west_7");
        public static Clan Ashford => GetClanByID("clan_empire_west_8");
        public static Clan Seaworth => GetClanByID("clan_empire_west_9");

        //South
        public static Clan Targaryen => GetClanByID("clan_empire_south_1");
        public static Clan Maegyr => GetClanByID("clan_empire_south_2");
        public static Clan Bolton => GetClanByID("clan_empire_south_3");
        public static Clan Antaryon => GetClanByID("clan_empire_south_4");
        public static Clan Aloran => GetClanByID("clan_empire_south_5");
        public static Clan Paenymion => GetClanByID("clan_empire_south_6");
        public static Clan Selmy => GetClanByID("clan_empire_south_7");
        public static Clan Vhassar => GetClanByID("clan_empire_south_8");
        public static Clan Celeris => GetClanByID("clan_empire_south_9");

        //Iron Islands
        public static Clan Greyjoy => GetClanByID("clan_sturgia_1");
        public static Clan Harlaw => GetClanByID("clan_sturgia_3");
        public static Clan Dayne => GetClanByID("clan_sturgia_4");
        public static Clan StyrMagnar => GetClanByID("clan_sturgia_5");
        public static Clan Karstark => GetClanByID("clan_sturgia_6");
        public static Clan Giantsbane => GetClanByID("clan_sturgia_7");
        public static Clan Goodbrother => GetClanByID("clan_sturgia_8");

        //Dorn
        public static Clan Martell => GetClanByID("clan_aserai_1");
        public static Clan Mopatis => GetClanByID("clan_aserai_3");
        public static Clan Vaith => GetClanByID("clan_aserai_4");
        public static Clan Yronwood => GetClanByID("clan_aserai_5");
        public static Clan Ormollen => GetClanByID("clan_aserai_6");
        public static Clan Manwoody => GetClanByID("clan_aserai_7");
        public static Clan Ryndoon => GetClanByID("clan_aserai_8");

        //Crownlands
        public static Clan Lannister => GetClanByID("clan_vlandia_1");
        /// <summary>
        /// This ID does not follow the prefix pattern of the lines around it. The lookup uses only
        /// the string, so the section comments group properties for readers and have no effect on
        /// which clan is found.
        /// </summary>
        public static Clan BaratheonJoffrey => GetClanByID("ROTclan_1");
        public static Clan Tarly => GetClanByID("clan_vlandia_2");
        public static Clan Arryn => GetClanByID("clan_vlandia_3");
        public static Clan Hightower => GetClanByID("clan_vlandia_4");
        public static Clan Clegane => GetClanByID("clan_vlandia_5");
        public static Clan Lefford => GetClanByID("clan_vlandia_6");
        public static Clan Kenning => GetClanByID("clan_vlandia_7");
        public static Clan Swyft => GetClanByID("clan_vlandia_8");
        public static Clan Crakehall => GetClanByID("clan_vlandia_9");
        public static Clan Rykker => GetClanByID("clan_vlandia_10");

        //North Banditry
        public static Clan Stark => GetClanByID("clan_battania_1");
        public static Clan MormontNightsWatch => GetClanByID("clan_battania_2");
        public static Clan Reed => GetClanByID("clan_battania_3");
        /// <summary>
        /// Glover is declared before Manderly but has the higher suffix. Declaration order does not
        /// matter, because no property reads another and each lookup is independent.
        /// </summary>
        public static Clan Glover => GetClanByID("clan_battania_7");
        public static Clan Manderly => GetClanByID("clan_battania_4");
        public static Clan Umber => GetClanByID("clan_battania_5");
        public static Clan Snow => GetClanByID("clan_battania_6");

        //Sothoryos
        public static Clan Jhago => GetClanByID("clan_khuzait_4");
        public static Clan Talordis => GetClanByID("clan_khuzait_5");
        public static Clan Moro => GetClanByID("clan_khuzait_6");
        public static Clan Stormcrows => GetClanByID("clan_khuzait_7");
        public static Clan Forzho => GetClanByID("clan_khuzait_8");
        public static Clan Moharis => GetClanByID("clan_aserai_9");

        //Other
        public static Clan Redwyne => GetClanByID("clan_vlandia_11");
        /// <summary>
        /// IDs in this section mix several prefixes. Renaming a property changes nothing at
        /// runtime, but changing its string changes which campaign clan it resolves to.
        /// </summary>
        public static Clan SelmyBarristan => GetClanByID("clan_sturgia_9");
        public static Clan Adory => GetClanByID("clan_khuzait_9");
        public static Clan Mormont => GetClanByID("clan_battania_8");
        public static Clan MormontJorah => GetClanByID("ROTclan_2");
        public static Clan Halfhand => GetClanByID("ROTclan_3");
        public static Clan Tallhart => GetClanByID("ROTclan_4");
        public static Clan Cerwyn => GetClanByID("ROTclan_5");
        public static Clan Hornwood => GetClanByID("ROTclan_6");
        public static Clan Dustin => GetClanByID("ROTclan_7");
        public static Clan Dogshead => GetClanByID("ROTclan_8");
        public static Clan Sixskins => GetClanByID("ROTclan_9");
        public static Clan Botley => GetClanByID("ROTclan_10");
        public static Clan Borrell => GetClanByID("ROTclan_11");
        public static Clan Grafton => GetClanByID("ROTclan_12");
        public static Clan Paege => GetClanByID("ROTclan_13");
        public static Clan Cox => GetClanByID("ROTclan_14");
        public static Clan BarEmmon => GetClanByID("ROTclan_15");
        public static Clan Celtigar => GetClanByID("ROTclan_16");
        public static Clan Fell => GetClanByID("ROTclan_17");
        public static Clan Connington => GetClanByID("ROTclan_18");
        public static Clan Whitehead => GetClanByID("ROTclan_19");
        public static Clan Rowan => GetClanByID("ROTclan_20");
        public static Clan Uller => GetClanByID("ROTclan_21");
        public static Clan Uhoris => GetClanByID("ROTclan_22");
        public static Clan Vaelaro => GetClanByID("ROTclan_23");
        public static Clan Saldorys => GetClanByID("ROTclan_24");
        public static Clan Hortyr => GetClanByID("ROTclan_25");
        public static Clan Phassar => GetClanByID("ROTclan_26");
        public static Clan Vaelaros => GetClanByID("ROTclan_27");
        public static Clan Heggo => GetClanByID("ROTclan_28");
        public static Clan StalwartShields => GetClanByID("ROTclan_29");
        public static Clan Flint => GetClanByID("ROTclan_30");
        public static Clan Forrester => GetClanByID("ROTclan_31");
        public static Clan Whitehill => GetClanByID("ROTclan_32");
        public static Clan Pyke => GetClanByID("ROTclan_33");
        public static Clan Dalba => GetClanByID("ROTclan_34");
        public static Clan Ryswell => GetClanByID("ROTclan_35");
        public static Clan FlintLyessa => GetClanByID("ROTclan_36");
        public static Clan Stout => GetClanByID("ROTclan_37");
        public static Clan Orkwood => GetClanByID("ROTclan_38");
        public static Clan Blacktyde => GetClanByID("ROTclan_39");
        public static Clan Redfort => GetClanByID("ROTclan_40");
        public static Clan Belmore => GetClanByID("ROTclan_41");
        public static Clan Coldwater => GetClanByID("ROTclan_42");
        public static Clan Waxley => GetClanByID("ROTclan_43");
        public static Clan Brax => GetClanByID("ROTclan_44");
        public static Clan Westerling => GetClanByID("ROTclan_45");
        public static Clan Bracken => GetClanByID("ROTclan_46");
        public static Clan Smallwood => GetClanByID("ROTclan_47");
        public static Clan Vance => GetClanByID("ROTclan_48");
        public static Clan Darry => GetClanByID("ROTclan_49");
        public static Clan Rosby => GetClanByID("ROTclan_50");
        public static Clan Brune => GetClanByID("ROTclan_51");
        public static Clan Staunton => GetClanByID("ROTclan_52");
        public static Clan Massey => GetClanByID("ROTclan_53");
        public static Clan Errol => GetClanByID("ROTclan_54");
        public static Clan Estermont => GetClanByID("ROTclan_55");
        public static Clan Wylde => GetClanByID("ROTclan_56");
        public static Clan Mertyns => GetClanByID("ROTclan_57");
        public static Clan Dondarrion => GetClanByID("ROTclan_58");
        public static Clan Banefort => GetClanByID("ROTclan_59");
        public static Clan Serrett => GetClanByID("ROTclan_60");
        public static Clan Caswell => GetClanByID("ROTclan_61");
        public static Clan Beesbury => GetClanByID("ROTclan_62");
        public static Clan Blackbar => GetClanByID("ROTclan_63");
        public static Clan Cuy => GetClanByID("ROTclan_64");
        public static Clan Oakheart => GetClanByID("ROTclan_65");
        public static Clan Bulwer => GetClanByID("ROTclan_66");
        public static Clan Locke => GetClanByID("ROTclan_67");
        public static Clan Blackmont => GetClanByID("ROTclan_68");
        public static Clan Jordayne => GetClanByID("ROTclan_69");
        public static Clan Toland => GetClanByID("ROTclan_70");
        public static Clan Wyl => GetClanByID("ROTclan_71");
        public static Clan Qorgyle => GetClanByID("ROTclan_72");
        public static Clan Amai => GetClanByID("ROTclan_73");
        public static Clan Lozar => GetClanByID("ROTclan_74");
        public static Clan Tymai => GetClanByID("ROTclan_75");
        public static Clan Qhaedarene => GetClanByID("ROTclan_76");
        public static Clan Alayris => GetClanByID("ROTclan_77");
        public static Clan Pendaerys => GetClanByID("ROTclan_78");
        public static Clan Moesia => GetClanByID("ROTclan_79");
        public static Clan Prestayn => GetClanByID("ROTclan_80");
        public static Clan Dimittis => GetClanByID("ROTclan_81");
        public static Clan Golathis => GetClanByID("ROTclan_82");
        public static Clan Ostyrion => GetClanByID("ROTclan_83");
        public static Clan TargaryenAegon => GetClanByID("ROTclan_84");
        public static Clan ConningtonJon => GetClanByID("ROTclan_85");
        public static Clan Duckfield => GetClanByID("ROTclan_86");
        public static Clan FrozenShore => GetClanByID("ROTclan_87");
        public static Clan Norrey => GetClanByID("ROTclan_88");
        public static Clan Drumm => GetClanByID("ROTclan_89");
        public static Clan Merlyn => GetClanByID("ROTclan_90");
        public static Clan Farwynd => GetClanByID("ROTclan_91");
        public static Clan Sunderly => GetClanByID("ROTclan_92");
        public static Clan Fregar => GetClanByID("ROTclan_93");
        public static Clan Volentin => GetClanByID("ROTclan_94");
        public static Clan Estatis => GetClanByID("ROTclan_95");
        public static Clan Sontho => GetClanByID("ROTclan_96");
        public static Clan Staegone => GetClanByID("ROTclan_97");
        public static Clan Ohoros => GetClanByID("ROTclan_98");
        public static Clan Orthys => GetClanByID("ROTclan_99");
        public static Clan Terys => GetClanByID("ROTclan_100");
        public static Clan Eranos => GetClanByID("ROTclan_101");
        public static Clan Kasgos => GetClanByID("ROTclan_102");
        public static Clan Tendiras => GetClanByID("ROTclan_103");
        public static Clan Sumai => GetClanByID("ROTclan_104");
        public static Clan Melane => GetClanByID("ROTclan_105");
        public static Clan Qaggaz => GetClanByID("ROTclan_106");
        public static Clan Stane => GetClanByID("ROTclan_107");
        public static Clan Marbrand => GetClanByID("ROTclan_108");
        public static Clan Piper => GetClanByID("ROTclan_109");
        public static Clan Crane => GetClanByID("ROTclan_110");
        public static Clan Strickland => GetClanByID("ROTclan_111");
        public static Clan Xho => GetClanByID("ROTclan_112");
        public static Clan Lo => GetClanByID("ROTclan_113");
        public static Clan Balar => GetClanByID("ROTclan_114");
        public static Clan Lohar => GetClanByID("ROTclan_115");
        public static Clan Albersan => GetClanByID("ROTclan_116");
        public static Clan Tavellen => GetClanByID("ROTclan_117");
        public static Clan Lorosene => GetClanByID("ROTclan_118");
        public static Clan Qhaedar => GetClanByID("ROTclan_119");
        public static Clan Chovaqqo => GetClanByID("ROTclan_120");
        public static Clan Alexi => GetClanByID("ROTclan_121");
        public static Clan Fowler => GetClanByID("ROTclan_122");
        public static Clan Lynderly => GetClanByID("ROTclan_123");
        public static Clan Farman => GetClanByID("ROTclan_124");

        // Bandits
        public static Clan BrokenMen => GetClanByID("looters");
        public static Clan Pirates => GetClanByID("sea_raiders");
        public static Clan MountainRaiders => GetClanByID("mountain_bandits");
        public static Clan ForestBandits => GetClanByID("forest_bandits");
        public static Clan DesertBandits => GetClanByID("desert_bandits");
        public static Clan RogueDothraki => GetClanByID("steppe_bandits");
        public static Clan RobberKnights => GetClanByID("robber_knights");
        public static Clan KingswoodOutlaws => GetClanByID("kingswood_outlaw");
        public static Clan LengiiSlavers => GetClanByID("yiti_bandits");

        // Mercenaries
        public static Clan FaithMilitant => GetClanByID("faith_militant");
        public static Clan BrotherhoodwithoutBanners => GetClanByID("brotherhood");
        public static Clan CompanyoftheCat => GetClanByID("golden_company");
        public static Clan BraveCompanions => GetClanByID("brave_companions");
        public static Clan MoonBrothers => GetClanByID("moon_brothers");
        public static Clan StoneCrows => GetClanByID("stone_crows");
        public static Clan LongLances => GetClanByID("long_lances");
        public static Clan TheWindblown => GetClanByID("windblown");
        public static Clan WildHares => GetClanByID("wild_hares");
        public static Clan BrightBanners => GetClanByID("bright_banners");
        public static Clan SonsoftheHarpy => GetClanByID("sons_of_the_harpy");

        // The Night's Watch
        public static Clan WhiteWalkers => GetClanByID("ROTclan_126");
        public static Clan Thorne => GetClanByID("ROTclan_125");

        // Vassals
        public static Clan Florent => GetClanByID("ROTclan_127");
        public static Clan Hewett => GetClanByID("ROTclan_128");
        public static Clan Caron => GetClanByID("ROTclan_129");
        public static Clan Swann => GetClanByID("ROTclan_130");
        public static Clan Lydden => GetClanByID("ROTclan_131");
        public static Clan Sarsfield => GetClanByID("ROTclan_132");
        public static Clan Waynwood => GetClanByID("ROTclan_133");
        public static Clan Allyrion => GetClanByID("ROTclan_134");
        public static Clan Gargalen => GetClanByID("ROTclan_135");
        public static Clan Dalt => GetClanByID("ROTclan_136");
        public static Clan Ryger => GetClanByID("ROTclan_137");
        public static Clan Sunglass => GetClanByID("ROTclan_138");

        /// <summary>
        /// Keyed by clan StringId. The dictionary holds only clans that were actually found,
        /// because GetClanByID adds an entry only after a non-null search result. It is static, so
        /// it outlives any single campaign until ResetCache replaces it.
        /// </summary>
        private static Dictionary<string, Clan> _clans = new Dictionary<string, Clan>();

        /// <summary>
        /// Resolves an ID to a clan, caching hits. For example, the first read of Tully searches
        /// for "clan_empire_north_2", adds the result under that key, and returns it. The second
        /// read finds the key, skips the search and returns the same reference. When no clan
        /// matches, it returns null and leaves the dictionary unchanged.
        /// </summary>
        private static Clan GetClanByID(string id)
        {
            // The search runs when the key is absent or its stored value is null. ContainsKey is
            // checked first, so the indexer is only read for keys that exist and never throws
            // KeyNotFoundException here.
            if (!_clans.ContainsKey(id) || _clans[id] == null)
            {
                // A linear scan over every clan in the current campaign, returning the first clan
                // whose StringId equals id. The cost grows with the clan count, which is why found
                // clans are cached. This line needs Campaign.Current to be non-null.
                var clan = Campaign.Current.Clans.FirstOrDefault(c => c.StringId == id);

                // A failed search is not recorded. Every later read of the same ID scans the whole
                // clan list again and returns null again, until a clan with that ID exists.
                if (clan == null)
                {
                    return null;
                }

                // Add is used instead of the indexer setter. It throws ArgumentException if the
                // key is already present. Entries are only added after a non-null result, so a
                // present key always has a non-null value and the null branch of the check above
                // is never the reason this line is reached.
                _clans.Add(id, clan);
            }
            // Reached only when the key is now present, either cached earlier or just added. The
            // indexer read therefore cannot fail.
            return _clans[id];
        }

        /// <summary>
        /// Treats "not found" the same as "eliminated". For example, IsEliminated(ROTClans.Rayder)
        /// is true both when the campaign has no "clan_sturgia_2" clan and when that clan exists
        /// with IsEliminated set. It is false only for a non-null clan that is not eliminated.
        /// </summary>
        internal static bool IsEliminated(Clan c)
        {
            // The null test comes first, and || stops evaluating once it is true. That keeps
            // c.IsEliminated from being read on a null reference.
            return c == null || c.IsEliminated;
        }

        /// <summary>
        /// Discards every cached clan reference. The dictionary holds Clan objects taken from
        /// whatever campaign was current when each was first found, so without a reset the
        /// properties keep returning those objects even after Campaign.Current changes.
        /// </summary>
        internal static void ResetCache()
        {
            // Assigns a new empty dictionary rather than clearing the old one. Reads that follow
            // start from empty, and each ID is searched again in the current campaign on its next
            // access.
            _clans = new Dictionary<string, Clan>();
        }
    }
}
