using System;
using System.IO;
using TaleWorlds.CampaignSystem;
using Xunit;

namespace ROT.Tests
{
    // Loads the module once per run, as the launcher does, on the example world the launcher's build copies here.
    public sealed class CampaignFixture
    {
        public CampaignFixture()
        {
            Launcher.Host.Load(new[] { "Native", "SandBoxCore", "Sandbox", "ROT-Core" }, cheats: true,
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Modules", "ROT-Content", "ModuleData", "world.xml"));
        }
    }

    [CollectionDefinition("Campaign")]
    public sealed class CampaignCollection : ICollectionFixture<CampaignFixture>
    {
    }

    // Each test starts a new campaign with "Into the Realm", as a player does, and plays it through the launcher's verbs.
    [Collection("Campaign")]
    public abstract class CampaignTest
    {
        private readonly Launcher.Verbs _verbs = new Launcher.Verbs();

        protected CampaignTest()
        {
            // A mission an earlier test left open ends first, as it does before the host starts a new game.
            if (TaleWorlds.MountAndBlade.Mission.Current != null)
            {
                Play("endmission");
            }

            Launcher.Host.StartOption("Into the Realm");
            Assert.NotNull(Campaign.Current);
        }

        // Runs the lines as typed at the launcher and returns what it prints.
        protected string Play(params string[] lines)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                foreach (string line in lines)
                {
                    Console.WriteLine("> " + line);
                    _verbs.Run(line);
                }
            }
            finally
            {
                Console.SetOut(console);
            }

            return output.ToString();
        }
    }
}
