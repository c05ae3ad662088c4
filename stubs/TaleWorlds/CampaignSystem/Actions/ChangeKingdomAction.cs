// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Actions
{
    public static class ChangeKingdomAction
    {
        public static void ApplyByJoinToKingdom(Clan clan, Kingdom newKingdom, bool showNotification = true)
        {
            ApplyInternal(clan, newKingdom, false);
        }

        public static void ApplyByJoinToKingdomByDefection(Clan clan, Kingdom newKingdom, bool showNotification = true)
        {
            ApplyInternal(clan, newKingdom, false);
        }

        public static void ApplyByJoinFactionAsMercenary(Clan clan, Kingdom newKingdom, int awardMultiplier = 50, bool showNotification = true)
        {
            ApplyInternal(clan, newKingdom, true);
        }

        public static void ApplyByLeaveWithRebellionAgainstKingdom(Clan clan, bool showNotification = true)
        {
            ApplyInternal(clan, null, false);
        }

        /// <summary>
        /// showNotification and awardMultiplier are ignored and no kingdom-change event fires in
        /// this stub, unlike the game, which raises one for each clan move.
        /// </summary>
        private static void ApplyInternal(Clan clan, Kingdom newKingdom, bool asMercenary)
        {
            Kingdom oldKingdom = clan.Kingdom;
            clan.Kingdom = newKingdom;
            clan.IsUnderMercenaryService = asMercenary && newKingdom != null;
            if (newKingdom == null && oldKingdom != null)
            {
                FactionManager.DeclareWar(clan, oldKingdom);
            }
        }
    }
}
