/*
 * Resolves the mod's named settlements to live campaign Settlement objects by their string IDs, so
 * other code can write ROTSettlements.Winterfell instead of searching the campaign by hand. Every
 * named property forwards a hard-coded ID to GetSettlementByID. That method shares one static
 * dictionary with all properties: on a miss it scans Campaign.Current.Settlements, stores the
 * match, and returns it. Later reads of the same ID come from the dictionary without scanning.
 * Because the cache is static, entries outlive the campaign they came from, so ResetCache has to
 * run before reads that belong to a different campaign, or stale objects come back.
 */
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;
using Settlement = TaleWorlds.CampaignSystem.Settlements.Settlement;

// ReSharper disable InconsistentNaming, IdentifierTypo
namespace ROT.Misc
{
    /// <summary>
    /// Static, so all callers in the process share one cache. Internal, so only code in this
    /// assembly can reach the properties or ResetCache.
    /// </summary>
    internal static class ROTSettlements
    {
        /// <summary>
        /// Maps a settlement StringId to the Settlement object found for it. Only successful
        /// lookups are added, so the map grows one entry per distinct ID that has actually been
        /// read and found. ResetCache swaps in a new instance rather than clearing this one, which
        /// is why the field is not readonly.
        /// </summary>
        private static Dictionary<string, Settlement> _settlements = new Dictionary<string, Settlement>();
        /// <summary>
        /// Each property is an expression-bodied getter with no backing field, so every read calls
        /// GetSettlementByID. The first read of an ID costs a linear scan of all campaign
        /// settlements; each later read is a dictionary lookup. A property returns null, and shows
        /// a warning, whenever its ID matches no settlement in the current campaign.
        /// </summary>
        public static Settlement CastleBlack => GetSettlementByID("town_B5");
        /// <summary>
        /// Only the ID string is matched, never the property name, and the prefixes vary: the
        /// property just above maps to a "town_" ID while this one maps to a "ROT_castle" ID. When
        /// renaming or adding a property, copy the exact StringId from the settlement data rather
        /// than inferring it from neighbouring entries.
        /// </summary>
        public static Settlement TheWall => GetSettlementByID("ROT_castle60");
        public static Settlement Dreadfort => GetSettlementByID("ROT_town1");
        public static Settlement Ramsgate => GetSettlementByID("ROT_castle4");
        public static Settlement Harrenhal => GetSettlementByID("castle_EN1");
        public static Settlement BloodyGate => GetSettlementByID("castle_EN2");
        public static Settlement Runestone => GetSettlementByID("castle_EN3");
        public static Settlement LongbowHall => GetSettlementByID("castle_EN4");
        public static Settlement AcornHall => GetSettlementByID("castle_EN5");
        public static Settlement Seagard => GetSettlementByID("castle_EN6");
        public static Settlement RaventreeHall => GetSettlementByID("castle_EN7");
        public static Settlement Stonehedge => GetSettlementByID("castle_EN8");
        public static Settlement HaystackHall => GetSettlementByID("castle_EN9");
        public static Settlement TheEyrie => GetSettlementByID("town_EN1");
        public static Settlement Gulltown => GetSettlementByID("town_EN2");
        public static Settlement Saltpans => GetSettlementByID("town_EN3");
        public static Settlement Pentos => GetSettlementByID("town_EN4");
        public static Settlement Braavos => GetSettlementByID("town_EN5");
        public static Settlement Lorath => GetSettlementByID("town_EN6");
        public static Settlement Bitterbridge => GetSettlementByID("castle_EW1");
        public static Settlement RooksRest => GetSettlementByID("castle_EW2");
        public static Settlement Bronzegate => GetSettlementByID("castle_EW3");
        public static Settlement Greenstone => GetSettlementByID("castle_EW4");
        public static Settlement Stonedance => GetSettlementByID("castle_EW5");
        public static Settlement GriffinsRoost => GetSettlementByID("castle_EW6");
        public static Settlement HarvestHall => GetSettlementByID("castle_EW7");
        public static Settlement Sweetwater => GetSettlementByID("castle_EW8");
        public static Settlement Dragonstone => GetSettlementByID("town_EW1");
        public static Settlement WeepingTown => GetSettlementByID("town_EW2");
        public static Settlement StormsEnd => GetSettlementByID("town_EW3");
        public static Settlement KingsLanding => GetSettlementByID("town_EW4");
        public static Settlement Duskendale => GetSettlementByID("town_EW5");
        public static Settlement Maidenpool => GetSettlementByID("town_EW6");
        public static Settlement GhoyanDrohe => GetSettlementByID("castle_ES1");
        public static Settlement NySar => GetSettlementByID("castle_ES2");
        public static Settlement ArNoy => GetSettlementByID("castle_ES3");
        public static Settlement Mistwood => GetSettlementByID("castle_ES4");
        public static Settlement Cornfield => GetSettlementByID("castle_ES5");
        public static Settlement IksaKeria => GetSettlementByID("castle_ES6");
        public static Settlement AxeCastle => GetSettlementByID("castle_ES7");
        public static Settlement Honeyholt => GetSettlementByID("castle_ES8");
        public static Settlement Norvos => GetSettlementByID("town_ES1");
        public static Settlement Volantis => GetSettlementByID("town_ES2");
        public static Settlement VolonTherys => GetSettlementByID("town_ES3");
        public static Settlement Valysar => GetSettlementByID("town_ES4");
        public static Settlement Selhorys => GetSettlementByID("town_ES5");
        public static Settlement Qohor => GetSettlementByID("town_ES6");
        public static Settlement Tumbleton => GetSettlementByID("town_ES7");
        public static Settlement ColdwaterBurn => GetSettlementByID("castle_S1");
        public static Settlement Strongsong => GetSettlementByID("castle_S2");
        public static Settlement Hammerhorn => GetSettlementByID("castle_S3");
        public static Settlement LonelyLight => GetSettlementByID("castle_S4");
        public static Settlement CrastersKeep => GetSettlementByID("castle_S5");
        public static Settlement FistoftheFirstMen => GetSettlementByID("castle_S6");
        public static Settlement DyreDen => GetSettlementByID("castle_S7");
        public static Settlement TorrhensSquare => GetSettlementByID("castle_S8");
        public static Settlement Sisterton => GetSettlementByID("town_S1");
        public static Settlement Lordsport => GetSettlementByID("town_S2");
        public static Settlement Pyke => GetSettlementByID("town_S3");
        public static Settlement FrostfangsCamp => GetSettlementByID("town_S4");
        public static Settlement Hull => GetSettlementByID("town_S5");
        public static Settlement Thenn => GetSettlementByID("town_S6");
        public static Settlement Hardhome => GetSettlementByID("town_S7");
        public static Settlement Hellholt => GetSettlementByID("castle_A1");
        public static Settlement Alnor => GetSettlementByID("castle_A2");
        public static Settlement Godsgrace => GetSettlementByID("castle_A3");
        public static Settlement Kingsgrave => GetSettlementByID("castle_A4");
        public static Settlement TheTreeofCrowns => GetSettlementByID("castle_A5");
        public static Settlement Borash => GetSettlementByID("castle_A6");
        public static Settlement Wyl => GetSettlementByID("castle_A7");
        public static Settlement Chroyane => GetSettlementByID("castle_A8");
        public static Settlement SarMell => GetSettlementByID("castle_A9");
        public static Settlement Sunspear => GetSettlementByID("town_A1");
        public static Settlement Astapor => GetSettlementByID("town_A2");
        public static Settlement Yunkai => GetSettlementByID("town_A3");
        public static Settlement Lys => GetSettlementByID("town_A4");
        public static Settlement Tyrosh => GetSettlementByID("town_A5");
        public static Settlement Vaith => GetSettlementByID("town_A6");
        public static Settlement PlankyTown => GetSettlementByID("town_A7");
        public static Settlement Myr => GetSettlementByID("town_A8");
        public static Settlement Hornhill => GetSettlementByID("castle_V1");
        public static Settlement Blackcrown => GetSettlementByID("castle_V2");
        public static Settlement Crakehall => GetSettlementByID("castle_V3");
        public static Settlement CleganesKeep => GetSettlementByID("castle_V4");
        public static Settlement CasterlyRock => GetSettlementByID("castle_V5");
        public static Settlement Goldentooth => GetSettlementByID("castle_V6");
        public static Settlement Sunhouse => GetSettlementByID("castle_V7");
        public static Settlement Goldengrove => GetSettlementByID("castle_V8");
        public static Settlement Ashford => GetSettlementByID("town_V1");
        public static Settlement Riverrun => GetSettlementByID("town_V2");
        public static Settlement StoneySept => GetSettlementByID("town_V3");
        public static Settlement Highgarden => GetSettlementByID("town_V5");
        public static Settlement Oldtown => GetSettlementByID("town_V6");
        public static Settlement Arbor => GetSettlementByID("town_V7");
        public static Settlement Kayce => GetSettlementByID("town_V8");
        public static Settlement Lannisport => GetSettlementByID("town_V9");
        public static Settlement MoatCailin => GetSettlementByID("castle_B1");
        public static Settlement GreywaterWatch => GetSettlementByID("castle_B2");
        public static Settlement MormontKeep => GetSettlementByID("castle_B3");
        /// <summary>
        /// Village IDs go through the same lookup, because the scan runs over the campaign's whole
        /// Settlements collection and that collection includes villages as well as towns and
        /// castles.
        /// </summary>
        public static Settlement BearMines => GetSettlementByID("castle_village_B3_1");
        public static Settlement BearVillage => GetSettlementByID("castle_village_B3_2");
        public static Settlement FlintsFinger => GetSettlementByID("castle_B4");
        public static Settlement Totava => GetSettlementByID("castle_B5");
        public static Settlement NorreyKeep => GetSettlementByID("castle_B6");
        public static Settlement ShadowTower => GetSettlementByID("castle_B7");
        public static Settlement EastwatchbytheSea => GetSettlementByID("castle_B8");
        public static Settlement Fairmarket => GetSettlementByID("town_B1");
        public static Settlement Winterfell => GetSettlementByID("town_B2");
        public static Settlement WhiteHarbor => GetSettlementByID("town_B3");
        public static Settlement Barrowton => GetSettlementByID("town_B4");
        public static Settlement Oros => GetSettlementByID("castle_K1");
        public static Settlement Hesh => GetSettlementByID("castle_K2");
        public static Settlement VaesAthjikhari => GetSettlementByID("castle_K3");
        public static Settlement VaesLeisi => GetSettlementByID("castle_K4");
        public static Settlement Mardosh => GetSettlementByID("castle_K5");
        public static Settlement RainHouse => GetSettlementByID("castle_K6");
        public static Settlement VaesEfe => GetSettlementByID("castle_K7");
        public static Settlement Cerwin => GetSettlementByID("castle_K8");
        public static Settlement Hornwood => GetSettlementByID("castle_K9");
        public static Settlement Meereen => GetSettlementByID("town_K1");
        public static Settlement Mantarys => GetSettlementByID("town_K2");
        public static Settlement VaesDothrak => GetSettlementByID("town_K3");
        public static Settlement VaesDiaf => GetSettlementByID("town_K4");
        public static Settlement Kyth => GetSettlementByID("town_K5");
        public static Settlement Saath => GetSettlementByID("town_K6");

        /// <summary>
        /// The comparison in GetSettlementByID uses ==, which for C# strings is ordinal and
        /// case-sensitive. So "ROT_town2" will not match a settlement whose StringId is
        /// "rot_town2", and such a mismatch only shows up at runtime as the red warning and a null
        /// result.
        /// </summary>
        public static Settlement DeepwoodMotte => GetSettlementByID("ROT_town2");
        public static Settlement TheTwins => GetSettlementByID("ROT_town3");
        public static Settlement Harroway => GetSettlementByID("ROT_town4");
        public static Settlement CeltigarKeep => GetSettlementByID("ROT_town5");
        public static Settlement HeartsHome => GetSettlementByID("ROT_town6");
        public static Settlement Blacktyde => GetSettlementByID("ROT_town7");
        public static Settlement EvenfallHall => GetSettlementByID("ROT_town8");
        public static Settlement Starfall => GetSettlementByID("ROT_town9");
        public static Settlement MhysaFaer => GetSettlementByID("ROT_town10");
        public static Settlement AquosDhaen => GetSettlementByID("ROT_town11");
        public static Settlement Myrth => GetSettlementByID("ROT_town12");
        public static Settlement Bolozo => GetSettlementByID("ROT_town13");
        public static Settlement Rhyos => GetSettlementByID("ROT_town14");
        public static Settlement ToleroAeksio => GetSettlementByID("ROT_town15");
        public static Settlement Menetragos => GetSettlementByID("ROT_town16");
        public static Settlement Draconys => GetSettlementByID("ROT_town17");

        /// <summary>
        /// Entries in this block are not sorted by ID number, and their order has no effect. Each
        /// property resolves on its own, on first read, so a property never read never costs a
        /// scan.
        /// </summary>
        public static Settlement Ironrath => GetSettlementByID("ROT_castle1");
        public static Settlement Highpoint => GetSettlementByID("ROT_castle2");
        public static Settlement WidowsWatch => GetSettlementByID("ROT_castle3");
        public static Settlement Oldcastle => GetSettlementByID("ROT_castle5");
        public static Settlement Goldgrass => GetSettlementByID("ROT_castle6");
        public static Settlement Nightfort => GetSettlementByID("ROT_castle7");
        public static Settlement Hornfoot => GetSettlementByID("ROT_castle8");
        public static Settlement TheRills => GetSettlementByID("ROT_castle9");
        public static Settlement Redfort => GetSettlementByID("ROT_castle10");
        public static Settlement Wickenden => GetSettlementByID("ROT_town18");
        public static Settlement Pinkmaiden => GetSettlementByID("ROT_castle11");
        public static Settlement Orkwood => GetSettlementByID("ROT_castle12");
        public static Settlement TheCrag => GetSettlementByID("ROT_castle13");
        public static Settlement Deepden => GetSettlementByID("ROT_castle14");
        public static Settlement Rosby => GetSettlementByID("ROT_castle15");
        public static Settlement Darry => GetSettlementByID("ROT_castle16");
        public static Settlement Fellwood => GetSettlementByID("ROT_castle17");
        public static Settlement CapeWrath => GetSettlementByID("ROT_castle18");
        public static Settlement Blackhaven => GetSettlementByID("ROT_castle19");
        public static Settlement Banefort => GetSettlementByID("ROT_castle20");
        public static Settlement Silverhill => GetSettlementByID("ROT_castle21");
        public static Settlement OldOak => GetSettlementByID("ROT_castle22");
        public static Settlement Bandallon => GetSettlementByID("ROT_castle23");
        public static Settlement Blackmont => GetSettlementByID("ROT_castle24");
        public static Settlement TheTor => GetSettlementByID("ROT_castle25");
        public static Settlement GhostHill => GetSettlementByID("ROT_castle26");
        public static Settlement Sandstone => GetSettlementByID("ROT_castle27");
        public static Settlement Lhazosh => GetSettlementByID("ROT_town19");
        public static Settlement Elyria => GetSettlementByID("ROT_town20");
        public static Settlement Tolos => GetSettlementByID("ROT_town21");
        public static Settlement GreyGallows => GetSettlementByID("ROT_castle28");
        public static Settlement Sunstone => GetSettlementByID("ROT_castle29");
        public static Settlement Tolerrol => GetSettlementByID("ROT_castle30");
        public static Settlement Gelona => GetSettlementByID("ROT_castle31");
        public static Settlement IksaCalo => GetSettlementByID("ROT_castle32");
        public static Settlement Bisa => GetSettlementByID("ROT_castle33");
        public static Settlement Ulentor => GetSettlementByID("ROT_castle34");
        public static Settlement Dorgoil => GetSettlementByID("ROT_castle35");
        public static Settlement Rathylar => GetSettlementByID("ROT_castle36");
        public static Settlement VaesKhadokh => GetSettlementByID("ROT_castle37");
        public static Settlement Demongate => GetSettlementByID("ROT_castle38");
        public static Settlement WayfarersRest => GetSettlementByID("ROT_castle39");
        public static Settlement Ashemark => GetSettlementByID("ROT_castle40");
        public static Settlement RedLake => GetSettlementByID("ROT_castle41");
        /// <summary>
        /// Each pairing stands alone: two properties pointing at the same ID would share one cache
        /// entry and return the same object, and a gap or out-of-order number in the list changes
        /// nothing in the lookup.
        /// </summary>
        public static Settlement DriftwoodHall => GetSettlementByID("ROT_castle48");
        public static Settlement OldWyk => GetSettlementByID("ROT_castle42");
        public static Settlement Pebbleton => GetSettlementByID("ROT_castle43");
        public static Settlement Saltcliffe => GetSettlementByID("ROT_castle44");
        public static Settlement TenTowers => GetSettlementByID("ROT_town22");
        public static Settlement LastHearth => GetSettlementByID("ROT_town23");
        public static Settlement FrozenShore => GetSettlementByID("ROT_castle45");
        public static Settlement Karhold => GetSettlementByID("ROT_town24");
        public static Settlement Sosa => GetSettlementByID("ROT_castle46");
        public static Settlement Panosos => GetSettlementByID("ROT_castle47");
        public static Settlement Ifequeveron => GetSettlementByID("ROT_town26");
        public static Settlement LotusBay => GetSettlementByID("ROT_town25");
        public static Settlement Anogar => GetSettlementByID("ROT_castle49");
        public static Settlement Sombazmion => GetSettlementByID("ROT_castle50");
        public static Settlement Odivo => GetSettlementByID("ROT_castle51");
        public static Settlement Sambandos => GetSettlementByID("ROT_castle52");
        public static Settlement Gargos => GetSettlementByID("ROT_castle53");
        public static Settlement AleniNaka => GetSettlementByID("ROT_castle54");
        public static Settlement Sarys => GetSettlementByID("ROT_castle55");
        public static Settlement AshefaAthaozar => GetSettlementByID("ROT_castle56");
        public static Settlement Skyreach => GetSettlementByID("ROT_castle57");
        public static Settlement Snakewood => GetSettlementByID("ROT_castle58");
        public static Settlement Faircastle => GetSettlementByID("ROT_castle59");

        /// <summary>
        /// These IDs name villages attached to castles, yet they are looked up as plain strings
        /// like any other. The cache treats them as unrelated to their castle's ID, so reading one
        /// never loads the other.
        /// </summary>
        public static Settlement Dune => GetSettlementByID("ROT_castle24_village2");
        public static Settlement BrokenArm => GetSettlementByID("ROT_castle26_village1");
        public static Settlement Cornhalls => GetSettlementByID("castle_village_ES5_1");
        public static Settlement Ironbay => GetSettlementByID("ROT_castle20_village2");
        public static Settlement RedHorn => GetSettlementByID("ROT_castle14_village2");
        public static Settlement TradingPost => GetSettlementByID("ROT_castle21_village1");

        /// <summary>
        /// Further town and castle properties. They follow the same rules: lazy resolution on first
        /// read, null plus a warning when the ID is absent from the loaded campaign.
        /// </summary>
        public static Settlement RedKeep => GetSettlementByID("ROT_castle61");
        public static Settlement BrightwaterKeep => GetSettlementByID("ROT_castle62");
        public static Settlement LordHewettsTown => GetSettlementByID("ROT_town27");
        public static Settlement Nightsong => GetSettlementByID("ROT_castle63");
        public static Settlement Stonehelm => GetSettlementByID("ROT_town28");
        public static Settlement Hornvale => GetSettlementByID("ROT_town29");
        public static Settlement Sarsfield => GetSettlementByID("ROT_castle64");
        public static Settlement Ironoaks => GetSettlementByID("ROT_castle65");
        public static Settlement Yronwood => GetSettlementByID("ROT_town30");
        public static Settlement Lemonwood => GetSettlementByID("ROT_castle66");
        public static Settlement Saltshore => GetSettlementByID("ROT_castle67");
        public static Settlement WillowWood => GetSettlementByID("ROT_castle68");
        public static Settlement SharpPoint => GetSettlementByID("ROT_town31");

        /// <summary>
        /// Returns the Settlement whose StringId equals id, or null when the current campaign has
        /// none. For example, the first read of Winterfell passes "town_B2". The key is absent, so
        /// the campaign list is scanned, the match is added to _settlements, and
        /// _settlements["town_B2"] is returned. A second read sees the key present and returns the
        /// same object at once. This needs an active campaign: on a miss, reading Settlements from
        /// a null Campaign.Current would throw a NullReferenceException.
        /// </summary>
        private static Settlement GetSettlementByID(string id)
        {
            // Treats an absent key, or a key whose stored value is null, as a cache miss. Entries
            // written by this method are never null, because the Add below runs only after the
            // null check. On a hit, neither the campaign nor the scan is touched.
            if (!_settlements.ContainsKey(id) || _settlements[id] is null)
            {
                // FirstOrDefault walks the settlements in collection order and stops at the first
                // equal StringId. If two settlements shared an ID, the earlier one would be cached
                // and returned every time. The scan is linear in the number of settlements, which
                // is why its result is kept.
                var settlement = Campaign.Current.Settlements
                    .FirstOrDefault(k => k.StringId == id);
                // No match means the ID does not exist in the loaded campaign. Nothing is cached
                // for it, so every later read of the same property scans the full list again and
                // shows the warning again. Callers must be ready for a null return rather than an
                // exception.
                if (settlement is null)
                {
                    // The warning goes to the in-game message log in red and includes the ID, so
                    // the missing string is visible to whoever is playing. Execution continues
                    // after the message.
                    InformationManager.DisplayMessage(new InformationMessage($"Warning: Settlement with id '{id}' is not found!", Colors.Red));
                    return null;
                }

                // Only reached with a non-null match. Dictionary.Add throws if the key already
                // exists, so this relies on the miss branch having been entered because the key
                // was absent.
                _settlements.Add(id, settlement);
            }

            // Both paths end here. A hit returns the stored object, and a fresh miss returns the
            // object just added, so the result is the same instance for every read of one ID until
            // the cache is reset.
            return _settlements[id];
        }

        /// <summary>
        /// Replaces the dictionary with an empty one, dropping every cached Settlement reference at
        /// once. The next read of each property scans the then-current campaign again. Call this
        /// when the campaign changes, for example on loading another save, so that properties stop
        /// returning objects from the previous campaign.
        /// </summary>
        internal static void ResetCache() => _settlements = new Dictionary<string, Settlement>();
    }
}
