/*
 * Registers a campaign behavior that pays gold to qualifying clan leaders on each clan's daily
 * tick, and stores one flag with the save data.
 */
using TaleWorlds.ObjectSystem;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using ROT.Models;
using Helpers;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.CampaignSystem.Settlements;

namespace ROT.CampaignBehaviors
{
    internal class ROTCoreBehavior : CampaignBehaviorBase
    {
        internal bool ExtraGearRequirements = true;

        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickClanEvent.AddNonSerializedListener(this, DailyTickClan);

        }
        // Daily payment to poorer clans other than the player's, bandits, mercenaries and a few excluded clans.
        private void DailyTickClan(Clan clan)
        {
            if (clan != Hero.MainHero.Clan && clan.Gold <= 30000 && !clan.IsBanditFaction && !clan.IsClanTypeMercenary
                && clan.StringId != "ROTclan_107" && clan.StringId != "ROTclan_112" && clan.StringId != "ROTclan_113")
            {
                // The grant scales with clan tier: a tier 3 clan's leader receives 10000 * 3 =
                // 30000 gold, so a clan holding exactly 30000 can end the day at 60000.
                GiveGoldAction.ApplyBetweenCharacters(null, clan.Leader, 10000 * clan.Tier, true);
            }
        }

        public override void SyncData(IDataStore dataStore)
        {
            // The same key writes the flag on save and reads it back on load, so its value carries
            // across saves.
            dataStore.SyncData("ExtraGearRequirements", ref ExtraGearRequirements);
        }
    }
}
