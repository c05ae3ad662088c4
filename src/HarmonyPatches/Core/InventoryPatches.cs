/*
 * Two inventory display patches. After each SPItemVM is built, items with a horse component whose
 * monster usage is "dragon" or "dragonfly" get their image replaced by the "dragon_thumbnail"
 * item, drawn with the player clan's banner. Before an inventory tuple widget receives its item
 * id, that id is checked against two campaign behaviors. Items they report as found or stolen are
 * drawn with the stolen-item brush.
 */
using HarmonyLib;
using ROT.CampaignBehaviors;
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Inventory;
using TaleWorlds.CampaignSystem.ViewModelCollection.Inventory;
using TaleWorlds.Core;
using TaleWorlds.Core.ViewModelCollection;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;
using TaleWorlds.MountAndBlade.GauntletUI.Widgets.Inventory;
using TaleWorlds.GauntletUI;

namespace ROT.HarmonyPatches.Core
{
    [HarmonyPatch]
    class InventoryPatches
    {
        private static ROTEasterEggWeapons _easterEggWeapons;
        private static ROTGankBehavior _gankBehavior;

        /// <summary>
        /// Tuple deconstruction nulls both fields at once, so the next ItemID assignment fetches
        /// both behaviors again from Campaign.Current.
        /// </summary>
        internal static void ResetCache() => (_easterEggWeapons, _gankBehavior) = (null, null);

        [HarmonyPostfix]
        [HarmonyPatch(typeof(SPItemVM), MethodType.Constructor, new Type[]
        {
            typeof(InventoryLogic),
            typeof(bool),
            typeof(bool),
            typeof(InventoryMode),
            typeof(ItemRosterElement),
            typeof(InventoryLogic.InventorySide),
            typeof(string),
            typeof(string),
            typeof(int),
            typeof(EquipmentIndex?)
        })]
        private static void patch1(
            SPItemVM __instance, 
            InventoryLogic inventoryLogic, 
            bool isHeroFemale, 
            bool canCharacterUseItem, 
            InventoryMode usageType, 
            ItemRosterElement newItem, 
            InventoryLogic.InventorySide inventorySide, 
            string fiveStackShortcutKeyText, 
            string entireStackShortcutKeyText, 
            int itemCost, 
            EquipmentIndex? itemType)
        {
            // Only mounts are checked; items without a HorseComponent keep their normal image.
            if (newItem.EquipmentElement.Item.HorseComponent != null && 
                (newItem.EquipmentElement.Item.HorseComponent.Monster.MonsterUsage == "dragon" || 
                    newItem.EquipmentElement.Item.HorseComponent.Monster.MonsterUsage == "dragonfly"))
            {
                ItemObject dragonThumbnail = Campaign.Current.ObjectManager.GetObject<ItemObject>("dragon_thumbnail");
                // The ?. guards only PlayerClan; when there is no player clan the banner code
                // passed is null.
                __instance.ImageIdentifier = new ImageIdentifierVM(
                    dragonThumbnail,
                    Clan.PlayerClan?.Banner.Serialize());
            }
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(InventoryItemTupleWidget), nameof(InventoryItemTupleWidget.ItemID), MethodType.Setter)]
        private static void patch2(InventoryItemTupleWidget __instance, string value)
        {
            // The behaviors are cached on first use; ResetCache empties the cache at each
            // campaign start.
            if (_easterEggWeapons == null)
                _easterEggWeapons = Campaign.Current.GetCampaignBehavior<ROTEasterEggWeapons>();
            if (_gankBehavior == null)
                _gankBehavior = Campaign.Current.GetCampaignBehavior<ROTGankBehavior>();
            
            // The id is matched against both behaviors; items that match neither keep the widget's
            // current brushes.
            if (_easterEggWeapons.IsFound(value) || _gankBehavior.IsStolen(value))
            {
                // The same brush goes on the widget and on its main container so the whole tuple
                // takes the stolen look.
                Brush brush = __instance.Context.GetBrush("Inventory.Tuple.StolenItemBrush");
                __instance.DefaultBrush = brush;
                __instance.MainContainer.Brush = brush;
            }
        }
    }
}
