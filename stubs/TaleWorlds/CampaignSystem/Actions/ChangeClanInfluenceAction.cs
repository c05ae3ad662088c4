// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class ChangeClanInfluenceAction
    {
        public static void Apply(Clan clan, float amount)
        {
            Console.WriteLine("[influence] " + clan + " " + amount.ToString("+0;-0"));
        }
    }
}
