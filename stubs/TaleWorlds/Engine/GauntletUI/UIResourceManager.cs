// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TaleWorlds.Library;
using TaleWorlds.TwoDimension;

namespace TaleWorlds.Engine.GauntletUI
{
    public static class UIResourceManager
    {
        // Categories the host game ships with; the module's own come from its GUI folder.
        private static readonly string[] HostSpriteCategories =
        {
            "ui_clan", "ui_kingdom", "ui_encyclopedia", "ui_inventory", "ui_partyscreen", "ui_charactercreation",
            "ui_mapbar", "ui_fullbackgrounds", "ui_group_popups", "ui_options", "ui_saveload", "ui_characterdeveloper"
        };

        private static SpriteData _spriteData;

        public static string ModuleGuiFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Modules", "ROT-Core", "GUI");

        public static SpriteData SpriteData => _spriteData ?? (_spriteData = LoadSpriteData());

        public static TwoDimensionEngineResourceContext ResourceContext { get; } = new TwoDimensionEngineResourceContext();

        public static ResourceDepot UIResourceDepot { get; } = new ResourceDepot();

        /// <summary>
        /// Each category is created empty, by name only, with no sprites or sprite sheets loaded,
        /// whereas the game reads its categories and their sprites from sprite data files.
        /// </summary>
        private static SpriteData LoadSpriteData()
        {
            SpriteData spriteData = new SpriteData();
            foreach (string name in HostSpriteCategories.Concat(ModuleSpriteCategoryNames()))
            {
                if (!spriteData.SpriteCategories.ContainsKey(name))
                {
                    spriteData.SpriteCategories.Add(name, new SpriteCategory(name));
                }
            }
            return spriteData;
        }

        // A category is either a folder under GUI/SpriteParts or a <SpriteCategory> (Name child or attribute) in a SpriteData XML file.
        private static string[] ModuleSpriteCategoryNames()
        {
            string folder = ModuleGuiFolder;
            if (!Directory.Exists(folder))
            {
                return new string[0];
            }
            string spriteParts = Path.Combine(folder, "SpriteParts");
            var fromFolders = Directory.Exists(spriteParts)
                ? Directory.GetDirectories(spriteParts).Select(Path.GetFileName)
                : Enumerable.Empty<string>();
            var fromXml = Directory.GetFiles(folder, "*.xml", SearchOption.AllDirectories)
                .Select(file => XDocument.Load(file).Root)
                .Where(root => root != null && root.Name.LocalName == "SpriteData")
                .SelectMany(root => root.Descendants("SpriteCategory"))
                .Select(category => (string)category.Element("Name") ?? (string)category.Attribute("Name"))
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Select(name => name.Trim());
            return fromFolders.Concat(fromXml).ToArray();
        }
    }
}
