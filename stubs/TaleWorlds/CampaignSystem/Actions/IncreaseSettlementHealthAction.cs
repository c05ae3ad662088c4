// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class IncreaseSettlementHealthAction
    {
        public static void Apply(Settlement settlement, float percentage)
        {
            Console.WriteLine("[settlement] " + settlement + " walls repaired by " + percentage + "%");
        }
    }
}
