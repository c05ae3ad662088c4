// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core.ViewModelCollection.Information;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ViewModelCollection
{
    public static class TooltipRefresherCollection
    {
        public static void AddPartyTroopProperties(PropertyBasedTooltipVM propertyBasedTooltipVM, TroopRoster troopRoster, TextObject title, bool isInspected, Func<TroopRoster> funcToDoBeforeLambda = null)
        {
            TroopRoster roster = funcToDoBeforeLambda != null ? funcToDoBeforeLambda() : troopRoster;
            // Adds one line with the roster's total count, unlike the game, which lists each troop
            // of the roster.
            propertyBasedTooltipVM.AddProperty(title?.ToString() ?? string.Empty, roster == null ? "0" : roster.TotalManCount.ToString());
        }
    }
}
