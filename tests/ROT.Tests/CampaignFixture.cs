using System;
using System.IO;
using TaleWorlds.CampaignSystem;
using Xunit;

namespace ROT.Tests
{
    // Starts the module and a campaign once per run, as the launcher does, on the small world under World/.
    public sealed class CampaignFixture
    {
        public CampaignFixture()
        {
            string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "World") + Path.DirectorySeparatorChar;
            TaleWorlds.Library.BasePath.Name = root;
            Launcher.Host.Load(new[] { "Native", "SandBoxCore", "Sandbox", "ROT-Core" }, cheats: true,
                Path.Combine(root, "Modules", "ROT-Content", "ModuleData", "world.xml"));
            Launcher.Host.StartOption("Into the Realm");
            Assert.NotNull(Campaign.Current);
        }
    }

    [CollectionDefinition("Campaign")]
    public sealed class CampaignCollection : ICollectionFixture<CampaignFixture>
    {
    }
}
