/*
 * Two verbs that write the campaign's behaviour data to a file and read it back. Save collects
 * each behaviour's values with SaveBehaviorData and writes them, along with the campaign time,
 * through SaveFile. Load reads both back, restores the campaign time before handing the data to
 * SandBoxGameManager.LoadGame, and reports what it read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SandBox;
using TaleWorlds.CampaignSystem;

namespace Launcher
{
    // Save and load: the stand-in's behaviour-data round trip, kept in a file; a load starts a new session on the world.
    public partial class Verbs
    {
        private void AddSaveVerbs()
        {
            // Both verbs default to save.xml, resolved against the working directory.
            Add("save", "save <file>: writes every behaviour's SyncData to a file", a => Save(a.Length > 0 ? a[0] : "save.xml"));
            Add("load", "load <file>: loads a save file: a new session whose behaviours read their data (SyncData while loading), then the game-loaded and session-launched events", a => Load(a.Length > 0 ? a[0] : "save.xml"));
        }

        private static void Save(string path)
        {
            Campaign campaign = RequireCampaign();
            Dictionary<string, Dictionary<string, object>> data = campaign.SaveBehaviorData();
            SaveFile.Write(path, campaign.CurrentTime, data);
            // The values are summed across behaviours. Two behaviours holding 3 and 4 values
            // report "7 values of 2 behaviours".
            Console.WriteLine("[save] " + data.Sum(b => b.Value.Count) + " values of " + data.Count + " behaviours written to " + System.IO.Path.GetFullPath(path));
        }

        private static void Load(string path)
        {
            Campaign campaign = RequireCampaign();
            Dictionary<string, Dictionary<string, object>> data = SaveFile.Read(path, out double time);
            // The time is set before LoadGame runs.
            campaign.CurrentTime = time;
            SandBoxGameManager.LoadGame(data);
            Console.WriteLine("[load] " + data.Sum(b => b.Value.Count) + " values of " + data.Count + " behaviours read from " + path + "; " + CampaignTime.Now);
        }
    }
}
