/*
 * Postfix on the EncyclopediaListItem constructor that takes an object, four strings, a bool and
 * an action. When the wrapped object is a wanderer hero in the main hero's clan, built from a
 * template whose id contains "ROTwanderer", the finished item's Name is overwritten with the
 * hero's own name.
 */
using HarmonyLib;
using System.Reflection;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Encyclopedia;

#pragma warning disable

namespace ROT.HarmonyPatches.CustomCompanions
{
    [HarmonyPatch(typeof(EncyclopediaListItem), MethodType.Constructor,new[] { typeof(object), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool), typeof(System.Action) })]
    class EncyclopediaListItemPatches
    {
        // While this is false, the clan suffix below is never appended and the item shows the bare
        // hero name.
        private static readonly bool SHOULD_SHOW_CLAN_NAME = false;

        static void Postfix(ref EncyclopediaListItem __instance, object obj, string name, string description, string id, string typeName, bool playerCanSeeValues, System.Action onShowTooltip = null)
        {
            if (obj is Hero hero)
            {
                if (hero.IsWanderer && hero.Clan == Hero.MainHero.Clan && hero.Template.StringId.Contains("ROTwanderer"))
                {
                    var itemName = hero.Name.ToString();
                    if (SHOULD_SHOW_CLAN_NAME)
                        itemName += $" of the {hero.Clan.Name}";

                    // Name is written by reflection as a public instance field, and the postfix
                    // runs after the constructor, so this replaces whatever name the constructor
                    // stored.
                    typeof(EncyclopediaListItem).GetField("Name", BindingFlags.Public | BindingFlags.Instance).SetValue(__instance, itemName);
                }
            }
        }
    }
}
