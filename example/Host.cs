using System;
using SandBox;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace Launcher
{
    // The host's start-up: what the game does before and when a player starts a game.
    public static class Host
    {
        public static ROT.SubModule SubModule { get; private set; }

        public static void Load(string[] loadOrder, bool cheats, string worldXmlPath)
        {
            TaleWorlds.Engine.Utilities.LoadOrder = loadOrder;
            CampaignCheats.CheatMode = cheats;
            SandBoxGameManager.WorldXmlPath = worldXmlPath;
            var module = new Module();
            foreach (string stock in new[] { "Campaign", "SandBox", "Custom Battle" })
            {
                module.AddInitialStateOption(new InitialStateOption(stock, new TextObject(stock), 1,
                    () => MBGameManager.StartNewGame(new SandBoxGameManager()), () => (false, null)));
            }

            SubModule = new ROT.SubModule();
            module.LoadSubModule(SubModule);
            module.SetInitialModuleScreenAsRootScreen();
        }

        public static void StartOption(string name)
        {
            foreach (InitialStateOption option in Module.CurrentModule.GetInitialStateOptions())
            {
                if (option.Name.ToString() == name || option.Id == name)
                {
                    option.DoAction();
                    return;
                }
            }

            throw new ArgumentException("no start-menu option " + name);
        }
    }
}
