using Bannerlord.UIExtenderEx.Attributes;
using Bannerlord.UIExtenderEx.Prefabs2;

namespace ROT.UIExtenderPatches
{
    /// <summary>
    /// Adds the Send Raven button, bound to EncyclopediaHeroPageVMMixin's members, as the last
    /// child of the encyclopedia hero page's root widget. The button's layout is in
    /// GUI/PrefabExtensions/EncyclopediaHeroPageInject.xml.
    /// </summary>
    [PrefabExtension("EncyclopediaHeroPage", "/Prefab/Window/*[1]")]
    internal class EncyclopediaHeroPagePrefabExtension : PrefabExtensionInsertPatch
    {
        public override InsertType Type => InsertType.Child;

        [PrefabExtensionFileName]
        public string PatchFileName => "EncyclopediaHeroPageInject";
    }
}
