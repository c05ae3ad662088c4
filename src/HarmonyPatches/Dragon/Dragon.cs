/*
 * Harmony patches that change how dragon, dragonfly and wolf mounts take part in campaign
 * mechanics; the four patches share no state. A postfix strips those mounts and their thumbnail
 * items from a party's share of battle loot. A prefix on UpgradeTargetVM.Refresh marks a
 * mount-requiring upgrade unavailable when the party's only mounts of that category are dragons or
 * dragonflies. Two prefixes replace their originals outright: animal breeding that never picks a
 * dragon or dragonfly, and hero execution that shows a custom scene when main_hero rides one of
 * the three mounts.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.ViewModelCollection;
using TaleWorlds.CampaignSystem.ViewModelCollection.Party;
using TaleWorlds.Core;
using TaleWorlds.Library;
using ItemObject = TaleWorlds.Core.ItemObject;
using SubModule = ROT.SubModule;
using Math = System.Math;
using TaleWorlds.MountAndBlade;
using TaleWorlds.Localization;

namespace ROT.HarmonyPatches.Dragon
{
    [HarmonyPatch]
    class LootCollectorPatch
    {
        /// <summary>
        /// AccessTools.TypeByName finds LootCollector by name when patching; if that type or its
        /// GiveShareOfLootToParty method is not found, the target is null.
        /// </summary>
        [HarmonyTargetMethod]
        static MethodBase TargetMethod()
        {
            return AccessTools.Method(AccessTools.TypeByName("LootCollector"), "GiveShareOfLootToParty");
        }

        /// <summary>
        /// Runs after the original has filled itemRoster, so removals act on the finished share;
        /// the troop and prisoner rosters are not touched.
        /// </summary>
        [HarmonyPostfix]
        static void Postfix(TroopRoster memberRoster, TroopRoster prisonerRoster, ref ItemRoster itemRoster, PartyBase winnerParty, float lootAmount, MapEvent mapEvent)
        {
            // The roster is copied first, as elements are removed from it on the way.
            foreach (var itemRosterElement in itemRoster.ToList())
            {
                var item = itemRosterElement.EquipmentElement.Item;
                // Remove dragon bc they are op and added with commands against logic
                if (item?.HorseComponent != null &&
                    (item.HorseComponent.Monster.MonsterUsage == "dragon" ||
                     item.HorseComponent.Monster.MonsterUsage == "dragonfly" ||
                     item.HorseComponent.Monster.MonsterUsage == "wolf"))
                {
                    itemRoster.Remove(itemRosterElement);
                }

                // Custom mounts use dummy mounts to create the thumbnails,
                // and these shouldn't drop as loot ever...
                else if (item.StringId == "dragon_thumbnail" ||
                    item.StringId == "wolf_thumbnail")
                {
                    itemRoster.Remove(itemRosterElement);
                }
            }
        }
    }

    [HarmonyPatch(typeof(UpgradeTargetVM), "Refresh")]
    public class DisableUpgradeIfOnlyDragons
    {
        /// <summary>
        /// isAvailable is passed by ref, so setting it false changes what Refresh goes on to use;
        /// it is never set true, so an upgrade the game already blocked stays blocked.
        /// </summary>
        private static void Prefix(ref bool isAvailable, UpgradeTargetVM __instance)
        {
            // Upgrades with no requirements or no item requirement need no mount and are left
            // alone.
            var categoryStr = __instance.Requirements?.ItemRequirement;
            if (string.IsNullOrEmpty(categoryStr))
                return;

            // True when the party holds no non-dragon mount of the required category, which then
            // marks the upgrade unavailable.
            bool hasNoUsableMount = !MobileParty.MainParty.ItemRoster.Any(x =>
                x.EquipmentElement.Item != null
                && x.EquipmentElement.Item.HasHorseComponent
                && x.EquipmentElement.Item.ItemCategory?.StringId?.ToLower() == categoryStr.ToLower()
                && (x.EquipmentElement.Item.HorseComponent.Monster?.MonsterUsage == null
                    || !new List<string> { "dragon", "dragonfly" }.Contains(x.EquipmentElement.Item.HorseComponent.Monster.MonsterUsage.ToLower()))
                && x.Amount > 0);

            if (hasNoUsableMount)
            {
                isAvailable = false;
            }
        }
    }

    // Breeder perk: same as the vanilla check, but dragons are never picked as the bred animal.

    [HarmonyPatch(typeof(FoodConsumptionBehavior), "CheckAnimalBreeding")]
    class FoodConsumptionBehaviorPatch
    {
        /// <summary>
        /// Every path returns false, so the vanilla CheckAnimalBreeding never runs and this body is
        /// the whole breeding logic.
        /// </summary>
        static bool Prefix(MobileParty party)
        {
            // Dragons are counted here too, so they can push the total past 1 even though they are
            // never chosen below.
            int totalAnimalsCount = party.ItemRoster.NumberOfLivestockAnimals + party.ItemRoster.NumberOfPackAnimals + party.ItemRoster.NumberOfMounts;
            // Prevent dragon bred + dragon!!!!
            if (party.HasPerk(DefaultPerks.Riding.Breeder) && MBRandom.RandomFloat < DefaultPerks.Riding.Breeder.PrimaryBonus && totalAnimalsCount > 1)
            {
                string[] lootAnimals = { "dragon", "dragonfly" };
                // Draws one random roster element with a horse component whose monster usage is
                // absent or is neither dragon nor dragonfly.
                ItemRosterElement bredAnimal = party.ItemRoster.GetRandomElementWithPredicate(x =>
                    x.EquipmentElement.Item.HasHorseComponent &&
                    (x.EquipmentElement.Item.HorseComponent?.Monster?.MonsterUsage == null ||
                     !lootAnimals.Contains(x.EquipmentElement.Item.HorseComponent.Monster.MonsterUsage)));
                // Dragons count among the animals, so with only dragons there is none to breed.
                if (bredAnimal.EquipmentElement.Item == null)
                    return false;
                // One new animal per 50 animals owned, at least one: 30 animals give 0.6, raised
                // to 1; 120 give 2.4, rounded to 2; all of them go to the drawn item.
                int bredCount = MathF.Round(MathF.Max(1f, totalAnimalsCount / 50f));
                party.ItemRoster.AddToCounts(bredAnimal.EquipmentElement.Item, bredCount);
                if (party.IsMainParty)
                {
                    // Only the player's party is told; COUNT selects the singular or plural
                    // wording.
                    TextObject textObject = new TextObject("{=vl9bawa7}{COUNT} {?(COUNT > 1)}{PLURAL(ANIMAL_NAME)} are{?}{ANIMAL_NAME} is{\\?} added to your party.");
                    textObject.SetTextVariable("COUNT", bredCount);
                    textObject.SetTextVariable("ANIMAL_NAME", bredAnimal.EquipmentElement.Item.Name);
                    InformationManager.DisplayMessage(new InformationMessage(textObject.ToString()));
                }
            }
            return false;
        }
    }



    [HarmonyPatch(typeof(PartyCharacterVM), "ExecuteExecuteTroop")]
    public static class PartyCharacterVMPatch
    {
        /// <summary>
        /// Replaces the original handler: it always returns false, and the execution itself happens
        /// only in the callback handed to the scene notification.
        /// </summary>
        [HarmonyPrefix]
        public static bool ExecuteExecuteTroopPrefix(PartyCharacterVM __instance)
        {
            if (__instance.IsExecutable)
            {
                // Heroes whose body age puts them at teenager maturity or younger cannot be
                // executed, so the click does nothing.
                if (FaceGen.GetMaturityTypeWithAge(__instance.Character.HeroObject.BodyProperties.Age) <= BodyMeshMaturityType.Teenager)
                    return false;
                // The PartyVM is private in PartyCharacterVM, so it is read by reflection and
                // captured for the callback to call ExecuteExecution later.
                var partyVmField = typeof(PartyCharacterVM).GetField("_partyVm", BindingFlags.NonPublic | BindingFlags.Instance);
                var partyVm = (PartyVM)partyVmField.GetValue(__instance);
                var mainHero = Game.Current.ObjectManager.GetObject<BasicCharacterObject>("main_hero");

                if (mainHero.Equipment.Horse.Item != null &&
                    (mainHero.Equipment.Horse.Item.HorseComponent.Monster.MonsterUsage == "dragon" ||
                     mainHero.Equipment.Horse.Item.HorseComponent.Monster.MonsterUsage == "dragonfly" ||
                     mainHero.Equipment.Horse.Item.HorseComponent.Monster.MonsterUsage == "wolf"))
                {

                    // The scene depends on the main_hero character's equipped mount, not on the
                    // hero being executed: a dragon, dragonfly or wolf gets the mod's own scene,
                    // anything else the stock one.
                    MBInformationManager.ShowSceneNotification(ROT.Dragon.CustomHeroExecution.CreateForPlayerExecutingHero(__instance.Character.HeroObject, () =>
                    {
                        partyVm.ExecuteExecution();
                    }, SceneNotificationData.RelevantContextType.Any));
                }
                else
                {
                    MBInformationManager.ShowSceneNotification(SceneInformationPopupTypes.HeroExecutionSceneNotificationData.CreateForPlayerExecutingHero(__instance.Character.HeroObject, () =>
                    {
                        partyVm.ExecuteExecution();
                    }));
                }
            }
            // return false to skip original method
            return false;
        }
    }
}
