/*
 * Adjusts race selection in the face generator. One patch cleans the names from
 * FaceGen.GetRaceNames, dropping empty entries and capitalising each first letter. The other runs
 * before a race selector is assigned to FaceGenVM. It disables entries by position according to a
 * culture: the selected culture during character creation, otherwise the main hero's culture.
 * Outside character creation it also turns off race changing.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterCreationContent;
using TaleWorlds.Core;
using TaleWorlds.Core.ViewModelCollection.Selector;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;
using TaleWorlds.MountAndBlade.ViewModelCollection.FaceGenerator;

namespace ROT.HarmonyPatches.Core
{
    [HarmonyPatch]
    class FaceGenPatch
    {
        [HarmonyPostfix]
        [HarmonyPatch(typeof(FaceGen), "GetRaceNames")]
        private static void patch1(ref string[] __result)
        {
            List<string> races = new List<string>();
            foreach (var item in __result)
            {
                // Empty names are skipped here because item[0] below needs at least one character.
                if (item.Equals(""))
                    continue;


                // For example "human" becomes "Human"; the rest of the string is kept as it is.
                races.Add(item[0].ToString().ToUpper() + item.Substring(1));
            }

            __result = races.ToArray();
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(FaceGenVM), nameof(FaceGenVM.RaceSelector), MethodType.Setter)]
        private static void patch2(FaceGenVM __instance, ref SelectorVM<SelectorItemVM> value)
        {
            CultureObject CurrentCulture;

            Game game = Game.Current;

            if (game.GameStateManager.ActiveState is CharacterCreationState characterCreationState)
            {
                CurrentCulture = characterCreationState.CurrentCharacterCreationContent.GetSelectedCulture();
            }
            else
            {
                // Outside character creation the race cannot be changed at all; the disabling
                // below still applies.
                __instance.CanChangeRace = false;
                CurrentCulture = Hero.MainHero.Culture;
            }

            for (int i = 0; i < value.ItemList.Count; i++)
            {
                SelectorItemVM selectorItemVM = value.ItemList[i];

                // Positions follow the race list order: 0 is blocked for the whitewalker culture,
                // 1 and 2 are open only to whitewalker, 3 only to freefolk; any later index keeps
                // its state.
                switch (i)
                {
                    case 0:
                        if (CurrentCulture.StringId == "whitewalker")
                        {
                            selectorItemVM.CanBeSelected = false;
                        }
                        break;
                    case 1:
                    case 2:
                        if (CurrentCulture.StringId != "whitewalker")
                        {
                            selectorItemVM.CanBeSelected = false;
                        }
                        break;
                    case 3:
                        if (CurrentCulture.StringId != "freefolk")
                        {
                            selectorItemVM.CanBeSelected = false;
                        }
                        break;
                }
            }

            // For a whitewalker culture, any selection other than 1 or 2 is moved to 1, so the
            // selector never rests on a disabled entry such as 0 or 3.
            if (CurrentCulture.StringId == "whitewalker" && value.SelectedIndex != 1 && value.SelectedIndex != 2)
            {
                value.SelectedIndex = 1;
            }
            // Refreshes the selector so the changed CanBeSelected flags and index are shown.
            value.RefreshValues();
        }
    }
}
