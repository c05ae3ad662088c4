// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.MapEvents
{
    internal class LootCollector
    {
        internal LootCollector()
        {
            LootedMembers = new TroopRoster();
            LootedPrisoners = new TroopRoster();
            LootedItems = new ItemRoster();
        }

        internal TroopRoster LootedMembers { get; }

        internal TroopRoster LootedPrisoners { get; }

        internal ItemRoster LootedItems { get; }

        /// <summary>
        /// Adds every looted member, prisoner and item to the given rosters, whatever lootAmount
        /// is, and ignores winnerParty and mapEvent. The game's collector gives only the share that
        /// lootAmount sets.
        /// </summary>
        internal void GiveShareOfLootToParty(TroopRoster memberRoster, TroopRoster prisonerRoster, ItemRoster itemRoster, PartyBase winnerParty, float lootAmount, MapEvent mapEvent)
        {
            memberRoster.Add(LootedMembers);
            prisonerRoster.Add(LootedPrisoners);
            foreach (ItemRosterElement element in LootedItems)
            {
                itemRoster.Add(element);
            }
        }
    }
}
