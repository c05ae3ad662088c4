// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class GainKingdomInfluenceAction
    {
        public static void ApplyForDefault(Hero hero, float value)
        {
            Console.WriteLine("[influence] " + hero + " " + value.ToString("+0;-0"));
        }
    }
}
