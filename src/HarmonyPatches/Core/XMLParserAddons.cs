/*
 * Extends how cultures and items are loaded from XML and which skill an item reports. Before a
 * culture deserializes, a non-empty default_face_key attribute is written into its
 * BodyPropertiesValue property through reflection. After an item deserializes, a difficulty
 * attribute on a CraftedItem node sets Difficulty. Armor, one-handed, two-handed and polearm items
 * without a non-zero difficulty get one derived from their tier. RelevantSkill only fills in a
 * skill when the game gave none and ExtraGearRequirements is on.
 */
using HarmonyLib;
using ROT.HarmonyPatches.Core;
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.PlayerChoices;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;
using System.Xml;


namespace ROT.HarmonyPatches.Core
{
    [HarmonyPatch]
    class XMLParserAddons
    {
        [HarmonyPrefix]
        [HarmonyPatch(typeof(CultureObject), "Deserialize")]
        private static void DeserializeCulture(CultureObject __instance, MBObjectManager objectManager, XmlNode node)
        {
            if (!string.IsNullOrEmpty(node.Attributes["default_face_key"]?.Value))
            {
                AccessTools.Property(typeof(CultureObject), "BodyPropertiesValue").SetValue(__instance, node.Attributes["default_face_key"].Value);
            }
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(ItemObject), "Deserialize")]
        private static void DeserializeItemObject(ItemObject __instance, MBObjectManager objectManager, XmlNode node)
        {
            if (node.Name == "CraftedItem" && !string.IsNullOrEmpty(node.Attributes["difficulty"]?.Value))
            {
                // int.Parse throws if the attribute is not an integer.
                int difficulty = int.Parse(node.Attributes["difficulty"]?.Value);
                AccessTools.Property(typeof(ItemObject), "Difficulty").SetValue(__instance, difficulty);
            }

            // Also covers non-crafted items; a missing, empty or "0" difficulty brings in the tier
            // formula, which overwrites any value set above.
            if (string.IsNullOrEmpty(node.Attributes["difficulty"]?.Value) || node.Attributes["difficulty"].Value == "0")
                if ((__instance.HasArmorComponent || __instance.Type == ItemObject.ItemTypeEnum.OneHandedWeapon || __instance.Type == ItemObject.ItemTypeEnum.TwoHandedWeapon) || __instance.Type == ItemObject.ItemTypeEnum.Polearm)
                {
                    // An item whose tier casts to 3 gets (3 - 1) * 30 = 60; a tier casting to 1
                    // gets 0.
                    int difficulty = ((int)__instance.Tier - 1) * 30;
                    AccessTools.Property(typeof(ItemObject), "Difficulty").SetValue(__instance, difficulty);
                }
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(ItemObject), "RelevantSkill", MethodType.Getter)]
        private static void RelevantSkill(ItemObject __instance, ref SkillObject __result)
        {
            // A skill the game already assigned is never replaced.
            if (__result != null)
                return;

            if (!SubModule.CoreBehavior.ExtraGearRequirements)
                return;

            // The switch below can still overwrite Athletics when the armor item's type is one of
            // the listed cases.
            if (__instance.HasArmorComponent)
                __result = DefaultSkills.Athletics;

            switch (__instance.Type)
            {
                case ItemObject.ItemTypeEnum.OneHandedWeapon: __result = DefaultSkills.OneHanded; break;
                case ItemObject.ItemTypeEnum.TwoHandedWeapon: __result = DefaultSkills.TwoHanded; break;
                case ItemObject.ItemTypeEnum.Polearm: __result = DefaultSkills.Polearm; break;
                case ItemObject.ItemTypeEnum.HorseHarness: __result = DefaultSkills.Riding; break;
                case ItemObject.ItemTypeEnum.Shield: __result = DefaultSkills.OneHanded; break;
                // Arrows, bolts and any unlisted type keep the null result, unless armor set
                // Athletics above.
                case ItemObject.ItemTypeEnum.Arrows: break; //use default
                case ItemObject.ItemTypeEnum.Bolts: break; //use default
            }
        }
    }
}
