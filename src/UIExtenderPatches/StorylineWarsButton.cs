/*
 * Inserts markup from the KingdomManagementInject prefab file into the KingdomManagement screen,
 * under the widget with Id KingdomNamePanel.
 */
using Bannerlord.UIExtenderEx.Attributes;
using Bannerlord.UIExtenderEx.Prefabs2;

namespace ROT.UIExtenderPatches;

[PrefabExtension("KingdomManagement", "descendant::Widget[@Id='KingdomNamePanel']")]
internal class StorylineWarsButton : PrefabExtensionInsertPatch
{
    /// <summary>
    /// Append places the injected content after the panel's existing children.
    /// </summary>
    public override InsertType Type => InsertType.Append;

    [PrefabExtensionFileName]
    public string PatchFileName => "KingdomManagementInject";
}
