/*
 * Extension predicates that classify clans, heroes and missions by culture id, scene name,
 * character race value or home-settlement position. The first four use null-conditional access, so
 * a null receiver yields false.
 */
using ROT.Models;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterCreationContent;
using TaleWorlds.MountAndBlade;

namespace ROT.Misc
{
    static class Extensions
    {
        public static bool IsWhiteWalker(this Clan clan) => clan?.Culture?.StringId == "whitewalker";

        public static bool IsNavalBattle(this Mission mission) => mission?.SceneName == "scn_generic_seabattle";

        public static bool IsWight(this Hero hero) => hero?.CharacterObject?.Race == 2;

        public static bool IsWhiteWalker(this Hero hero) => hero?.CharacterObject?.Race == 1;

        /// <summary>
        /// A null hero throws here, while a hero with no home settlement passes a null position to
        /// the west-of test.
        /// </summary>
        public static bool IsWesterosi(this Hero hero) => ROTUtilities.IsWestOfPoint(hero.HomeSettlement?.Position2D, ROTSettlements.LotusBay.Position2D);

        public static bool NotDeadOrWhiteWalker(this Hero hero) => hero.IsAlive && !IsWhiteWalker(hero);
    }
}
