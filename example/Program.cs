/*
 * Parses the command line into a load order, a cheat flag and a world file, then hands them to
 * Host.Load and prints the start-menu option names. It then reads standard input one line at a
 * time, skipping blanks and # lines, echoing each command and passing it to Verbs.Run until input
 * ends or quit or exit is read. A failing command prints its message and the loop goes on, so a
 * script of commands runs past a bad line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace Launcher
{
    // Plays the host game's part: the load order and cheat mode from the command line, the module's
    // load hooks, the start menu, then one verb or console command per line of standard input.
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The default world file is resolved against the program's base directory, not the
            // current directory; --world replaces it.
            string world = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Modules", "ROT-Content", "ModuleData", "world.xml");
            var modules = new List<string> { "Native", "SandBoxCore", "Sandbox", "ROT-Core" };
            bool cheats = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    // The given list replaces the default order entirely, e.g. --modules
                    // Native,ROT-Core loads only those two.
                    case "--modules": modules = args[++i].Split(',').ToList(); break;
                    case "--cheats": cheats = true; break;
                    case "--world": world = args[++i]; break;
                    // Any unknown argument prints the usage line and exits with code 2 before
                    // anything is loaded.
                    default: Console.WriteLine("usage: Launcher [--modules A,B,...] [--cheats] [--world file.xml]"); return 2;
                }
            }

            Host.Load(modules.ToArray(), cheats, world);
            Console.WriteLine("Start menu:");
            foreach (InitialStateOption option in Module.CurrentModule.GetInitialStateOptions())
            {
                Console.WriteLine("  " + option.Name);
            }

            var verbs = new Verbs();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                Console.WriteLine("> " + line);
                if (line == "quit" || line == "exit")
                {
                    break;
                }

                try
                {
                    verbs.Run(line);
                }
                catch (Exception e)
                {
                    // An exception that wraps another, such as a TargetInvocationException,
                    // reports the inner message.
                    Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                }
            }

            return 0;
        }
    }
}
