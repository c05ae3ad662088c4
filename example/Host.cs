/*
 * Copies the launcher's arguments into the host's global settings and builds a Module with three
 * stock start-menu options, each starting a new SandBoxGameManager game. It loads RBM's submodule
 * when RBM is in the load order, then ROT.SubModule, and sets the initial screen. Load must run
 * first, because StartOption searches the options of Module.CurrentModule.
 */
using System;
using System.Linq;
using SandBox;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace Launcher
{
    // The host's start-up: what the game does before and when a player starts a game.
    public static class Host
    {
        /// <summary>
        /// Stays null until Load runs, which sets it to the same instance it loads into the module.
        /// </summary>
        public static ROT.SubModule SubModule { get; private set; }

        public static void Load(string[] loadOrder, bool cheats, string worldXmlPath)
        {
            TaleWorlds.Engine.Utilities.LoadOrder = loadOrder;
            CampaignCheats.CheatMode = cheats;
            SandBoxGameManager.WorldXmlPath = worldXmlPath;
            var module = new Module();
            // Each stock name is passed both as the first argument and as the option's text, so
            // StartOption can match it by either.
            foreach (string stock in new[] { "Campaign", "SandBox", "Custom Battle" })
            {
                module.AddInitialStateOption(new InitialStateOption(stock, new TextObject(stock), 1,
                    () => MBGameManager.StartNewGame(new SandBoxGameManager()), () => (false, null)));
            }

            // The host loads the SubModule of each module in the load order; RBM's is the one other stand-in.
            if (loadOrder.Contains("RBM"))
            {
                // The type is found by name through reflection, so nothing here references RBM at
                // compile time; it loads before ROT's submodule.
                module.LoadSubModule((MBSubModuleBase)Activator.CreateInstance(System.Reflection.Assembly.Load("RBM").GetType("RBM.SubModule")));
            }

            SubModule = new ROT.SubModule();
            module.LoadSubModule(SubModule);
            module.SetInitialModuleScreenAsRootScreen();
        }

        public static void StartOption(string name)
        {
            foreach (InitialStateOption option in Module.CurrentModule.GetInitialStateOptions())
            {
                // Matches the displayed name or the id, and runs only the first match.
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
