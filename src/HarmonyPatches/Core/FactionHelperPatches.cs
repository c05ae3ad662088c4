/*
 * After FactionHelper.GenerateClanNameforPlayer, replaces the suggested clan name when the player
 * character's culture has StringId "vlandia". The new name is generated from the first
 * CultureObject the object manager returns; other cultures keep the original name.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.ObjectSystem;
using HarmonyLib;

namespace ROT.HarmonyPatches.Core
{
    [HarmonyPatch(typeof(Helpers.FactionHelper), "GenerateClanNameforPlayer")]
    class FactionHelperPatches
    {
        [HarmonyPostfix]
        public static void Postfix(ref TaleWorlds.Localization.TextObject __result)
        {
            CultureObject culture = CharacterObject.PlayerCharacter.Culture;
            if (culture.StringId == "vlandia")
            {
                __result = NameGenerator.Current.GenerateClanName(MBObjectManager.Instance.GetFirstObject<CultureObject>(), null);
            }
        }
    }
}
