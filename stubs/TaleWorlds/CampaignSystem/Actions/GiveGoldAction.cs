// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class GiveGoldAction
    {
        /// <summary>
        /// The disableNotification flag is ignored here, while the game uses it to suppress the
        /// gold-change message.
        /// </summary>
        public static void ApplyBetweenCharacters(Hero giverHero, Hero recipientHero, int amount, bool disableNotification = false)
        {
            giverHero?.ChangeHeroGold(-amount);
            recipientHero?.ChangeHeroGold(amount);
        }

        public static void ApplyForCharacterToSettlement(Hero giverHero, Settlement settlement, int goldAmount, bool disableNotification = false)
        {
            giverHero?.ChangeHeroGold(-goldAmount);
            settlement?.Owner?.ChangeHeroGold(goldAmount);
        }
    }
}
