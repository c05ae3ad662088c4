// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.Inventory
{
    public static class InventoryManager
    {
        public static InventoryMode CurrentMode { get; private set; }

        public static ItemRoster CurrentOtherRoster { get; private set; }

        public static void OpenScreenAsLoot(Dictionary<PartyBase, ItemRoster> itemRostersToLoot)
        {
            CurrentMode = InventoryMode.Loot;
            CurrentOtherRoster = null;
            foreach (KeyValuePair<PartyBase, ItemRoster> pair in itemRostersToLoot)
            {
                CurrentOtherRoster = pair.Value;
            }
            Console.WriteLine("[inventory] loot screen opened");
        }

        public static void OpenScreenAsReceiveItems(ItemRoster items, TextObject leftRosterName, Action doneLogicDelegate = null)
        {
            CurrentMode = InventoryMode.Default;
            CurrentOtherRoster = items;
            Console.WriteLine("[inventory] " + leftRosterName);
            doneLogicDelegate?.Invoke();
        }
    }
}
