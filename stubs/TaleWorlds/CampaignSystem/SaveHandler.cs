// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;

namespace TaleWorlds.CampaignSystem
{
    public class SaveHandler
    {
        public Dictionary<string, Dictionary<string, object>> LastSave { get; private set; }

        public void QuickSaveCurrentGame()
        {
            LastSave = Campaign.Current.SaveBehaviorData();
            Console.WriteLine("[host] game saved");
        }
    }
}
