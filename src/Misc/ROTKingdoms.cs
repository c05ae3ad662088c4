/*
 * Maps readable kingdom names to campaign kingdom string ids and caches each lookup of the current
 * campaign's kingdom list in a static dictionary. Every named property goes through
 * GetKingdomByID, which scans the campaign once per id and then serves the cached object. The
 * cache outlives a campaign, so ResetCache is what drops kingdom objects from an earlier campaign
 * before new lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameState;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using TaleWorlds.Core.ViewModelCollection.Generic;
using TaleWorlds.Library;
using TaleWorlds.TwoDimension;
using ROT.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Actions;

namespace ROT.Misc
{
    internal class ROTKingdoms
    {
        /// <summary>
        /// Static and shared by all properties; only ids that resolved to a kingdom are ever
        /// stored.
        /// </summary>
        private static Dictionary<String, Kingdom> _kingdoms = new Dictionary<string, Kingdom>();

        public static Kingdom TheVale => GetKingdomByID("empire");
        public static Kingdom TheReach => GetKingdomByID("empire_w");
        public static Kingdom HouseTargaryen => GetKingdomByID("empire_s");
        public static Kingdom IronIslands => GetKingdomByID("sturgia");
        public static Kingdom Dorne => GetKingdomByID("aserai");
        public static Kingdom Westerlands => GetKingdomByID("vlandia");
        public static Kingdom TheNorth => GetKingdomByID("battania");
        public static Kingdom DothrakiHorde => GetKingdomByID("khuzait");
        public static Kingdom FreeFolk => GetKingdomByID("freefolk");
        public static Kingdom NightsWatch => GetKingdomByID("nightswatch");
        public static Kingdom Dragonstone => GetKingdomByID("dragonstone");
        public static Kingdom Riverlands => GetKingdomByID("riverlands");
        public static Kingdom Stormlands => GetKingdomByID("stormlands");
        public static Kingdom Volantis => GetKingdomByID("volantis");
        public static Kingdom Braavos => GetKingdomByID("bravos");
        public static Kingdom Lorath => GetKingdomByID("lorath");
        public static Kingdom Pentos => GetKingdomByID("pentos");
        public static Kingdom Norvos => GetKingdomByID("norvos");
        public static Kingdom Qohor => GetKingdomByID("qohor");
        public static Kingdom Myr => GetKingdomByID("myr");
        public static Kingdom Lys => GetKingdomByID("lys");
        public static Kingdom Tyrosh => GetKingdomByID("tyrosh");
        public static Kingdom Sarnor => GetKingdomByID("sarnor");
        public static Kingdom HouseTargaryenAegon => GetKingdomByID("valyrian");
        public static Kingdom Skagos => GetKingdomByID("skagosi");
        public static Kingdom SummerIsles => GetKingdomByID("summer");
        public static Kingdom YiTiExiles => GetKingdomByID("yiti");

        /// <summary>
        /// A null kingdom, such as an id the campaign lacks, counts as eliminated, so callers can
        /// pass a property result without a null check.
        /// </summary>
        public static bool IsEliminated(Kingdom k) => k == null || k.IsEliminated;

        private static Kingdom GetKingdomByID(String id)
        {
            // The scan runs only when the id has no cached entry.
            if (!_kingdoms.ContainsKey(id) || _kingdoms[id] == null)
            {
                // Linear search by StringId over Campaign.Current.Kingdoms, so a campaign must be
                // active when a property is first read.
                Kingdom kingdom = Campaign.Current.Kingdoms.FirstOrDefault(k => k.StringId == id);
                if (kingdom == null)
                {
                    // A miss is not cached, so each later call for this id scans the kingdom list
                    // again.
                    return null;
                }
                else
                {
                    _kingdoms.Add(id, kingdom);
                }
            }
            return _kingdoms[id];
        }

        internal static void ResetCache()
        {
            // Swaps in a fresh dictionary rather than clearing, and the next property read
            // rebuilds its entry from the active campaign.
            _kingdoms = new Dictionary<string, Kingdom>();
        }
    }
}
