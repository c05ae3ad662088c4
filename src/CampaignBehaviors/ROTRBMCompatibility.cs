/*
 * Retunes a fixed set of bow and arrow items when a type named RBM.SubModule can be resolved and
 * ROTSettings.RBMIntegration is on. At session launch, ModifyBowsAndArrows builds two tables keyed
 * by item StringId, each mapping a stat name to a new value, and passes each table to
 * ModifyWeaponStats. That method finds each item and writes Name, Weight and Value into
 * ItemObject's auto-property backing fields through reflection. It writes every other stat into
 * each WeaponComponentData of the item's weapon component. The behavior keeps no saved state of
 * its own.
 */
using HarmonyLib;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Extensions;
using TaleWorlds.Localization;

namespace ROT.CampaignBehaviors
{
    public class ROTRBMCompatibility : CampaignBehaviorBase
    {
        /// <summary>
        /// Evaluated once, when the class is first used: true only if Harmony can resolve a type
        /// with that name among the loaded assemblies, so the integration stays off when that
        /// module is absent.
        /// </summary>
        private static readonly bool _rbmLoaded = AccessTools.TypeByName("RBM.SubModule") != null;

        public override void RegisterEvents()
        {
            // Both conditions must hold for the listener to be attached; otherwise the behavior
            // does nothing for this session.
            if (!_rbmLoaded || !ROTSettings.RBMIntegration) return;
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);
        }

        private void OnSessionLaunched(CampaignGameStarter starter)
        {
            ModifyBowsAndArrows();
        }

        private void ModifyBowsAndArrows()
        {
            // The same guard appears here and in ModifyWeaponStats, so each of them returns early
            // if called while the integration is off.
            if (!_rbmLoaded || !ROTSettings.RBMIntegration) return;
            // Keys other than Name, Weight and Value are taken as WeaponComponentData
            // auto-property names (Accuracy, MissileSpeed, ThrustDamage, ThrustSpeed here), so a
            // key must match such a name exactly or it is skipped without notice.
            Dictionary<string, Dictionary<string, object>> itemsToModify = new Dictionary<string, Dictionary<string, object>>
            {
                {
                    "dragonbone_bow", new Dictionary<string, object>
                    {
                        { "Accuracy", 100 }, { "MissileSpeed", 180 },
                        { "ThrustDamage", 84 }, { "ThrustSpeed", 115 },
                        { "Name", "180 Pound Dragonbone Bow" },
                        { "Value", 100000 }
                    }
                },
                {
                    "weirwood_bow", new Dictionary<string, object>
                    {
                        { "Accuracy", 100 }, { "MissileSpeed", 170 },
                        { "ThrustDamage", 84 }, { "ThrustSpeed", 115 },
                        { "Name", "170 Pound Weirwood Bow" },
                        { "Value", 90000 }
                    }
                },
                {
                    "goldenheart_longbow", new Dictionary<string, object>
                    {
                        { "Accuracy", 100 }, { "MissileSpeed", 200 },
                        { "ThrustDamage", 97 }, { "ThrustSpeed", 92 },
                        { "Name", "200 Pound Goldenheart Longbow" },
                        { "Value", 130000 }
                    }
                },
                {
                    "giant_bow", new Dictionary<string, object>
                    {
                        { "Accuracy", 100 }, { "MissileSpeed", 500 },
                        { "ThrustDamage", 100 }, { "ThrustSpeed", 200 },
                        { "Name", "500 Pound Giant Bow" },
                        { "Value", 200000 }
                    }
                },
                {
                    "ravens_teeth_longbow", new Dictionary<string, object>
                    {
                        { "Accuracy", 100 }, { "MissileSpeed", 210 },
                        { "ThrustDamage", 96 }, { "ThrustSpeed", 93 },
                        { "Name", "200 Pound Ravens' Teeth Longbow" },
                        { "Value", 150000 }
                    }
                }
            };

            // Values are stored as-is by FieldInfo.SetValue, which does not convert between
            // numeric types, so each value must already have its field's type; Weight is therefore
            // given as a float (0.3f, 0.1f).
            Dictionary<string, Dictionary<string, object>> arrowsToModify = new Dictionary<string, Dictionary<string, object>>
            {
                {
                    "giant_arrows", new Dictionary<string, object>
                    {
                        { "ThrustDamage", 200 }, { "MissileSpeed", 175 },
                        { "Weight", 0.3f }, { "Value", 12000 },
                        { "Name", "Giant Arrows 300 grams" }
                    }
                },
                {
                    "ravens_teeth_arrows", new Dictionary<string, object>
                    {
                        { "ThrustDamage", 120 }, { "MissileSpeed", 120 },
                        { "Weight", 0.1f }, { "Value", 11000 },
                        { "Name", "Ravens' Teeth Arrows 100 gram" }
                    }
                }
            };
            // Bows and arrows go through the same routine; the order does not matter because the
            // two tables share no item ids.
            ModifyWeaponStats(itemsToModify);
            ModifyWeaponStats(arrowsToModify);
        }

        private void ModifyWeaponStats(Dictionary<string, Dictionary<string, object>> itemsToModify)
        {
            if (!_rbmLoaded || !ROTSettings.RBMIntegration) return;
            foreach (var item in itemsToModify)
            {
                string itemId = item.Key;
                var modifications = item.Value;
                // Linear search over every item by StringId; an id that is not present in the
                // current game is skipped without error.
                var targetItem = Items.All.FirstOrDefault(x => x.StringId == itemId);
                if (targetItem == null) continue;
                // Name is applied only when its value is a string, and it is wrapped in a
                // TextObject before being stored.
                if (modifications.TryGetValue("Name", out var nameObj) && nameObj is string newName)
                {
                    // The ?. means nothing is written if no backing field with that name is found.
                    typeof(TaleWorlds.Core.ItemObject).GetField("<Name>k__BackingField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.SetValue(targetItem, new TextObject(newName));
                }
                if (modifications.ContainsKey("Weight"))
                {
                    typeof(TaleWorlds.Core.ItemObject)
                        .GetField("<Weight>k__BackingField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        ?.SetValue(targetItem, modifications["Weight"]);
                }
                if (modifications.ContainsKey("Value"))
                {
                    typeof(TaleWorlds.Core.ItemObject).GetField("<Value>k__BackingField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.SetValue(targetItem, modifications["Value"]);
                }
                // Items without a weapon component receive only the item-level changes above.
                if (targetItem.ItemComponent is TaleWorlds.Core.WeaponComponent weaponComponent)
                {
                    // Every weapon entry of the item receives the same values; for giant_arrows,
                    // ThrustDamage 200 and MissileSpeed 175 are written to each entry in Weapons.
                    foreach (var weaponData in weaponComponent.Weapons)
                    {
                        foreach (var modification in modifications)
                        {
                            // Item-level keys were already applied above and would otherwise be
                            // looked up as weapon fields.
                            if (modification.Key is "Weight" or "Value" or "Name") continue;
                            string propertyName = modification.Key;
                            object newValue = modification.Value;
                            var field = typeof(TaleWorlds.Core.WeaponComponentData).GetField($"<{propertyName}>k__BackingField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                            // A stat name with no matching backing field yields null and is
                            // ignored.
                            if (field != null)
                            {
                                field.SetValue(weaponData, newValue);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nothing to persist; the changes are rebuilt from the tables on each session launch.
        /// </summary>
        public override void SyncData(IDataStore dataStore) { }
    }
}
