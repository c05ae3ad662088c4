/*
 * Rewrites ROT-Content item and troop XML before the game deserializes it, but only when a type
 * named RBM.SubModule is loaded and ROTSettings.RBMIntegration is on. A postfix on
 * MBObjectManager.CreateDocumentFromXmlFile adds isROT="True" to Weapon, Armor, NPCCharacter and
 * BladeData elements of files under the ROT-Content module folder. Prefixes on the Deserialize
 * methods of characters, armor, blades and weapons test that tag and change attribute values in
 * place before the original reads them; the Equipment prefix skips the tag test. Equipment
 * rewriting points bows at a fixed matching arrow item and gives dragon riders a harness, creating
 * and registering one shared saddle item when first needed. The lookup tables and the saddle are
 * static and built lazily on first use.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;
using TaleWorlds.TwoDimension;

namespace ROT.HarmonyPatches.ModCompatibility
{
    [HarmonyPatch]
    internal class RBM
    {
        /// <summary>
        /// Evaluated once when the class is first used; every patch returns at once when it is
        /// false, leaving the XML untouched.
        /// </summary>
        private static readonly bool _rbmLoaded = AccessTools.TypeByName("RBM.SubModule") != null;
        /// <summary>
        /// Item type to armor material to multiplier, filled by BuildDictionary; a type or material
        /// absent from it leaves an armor node unscaled.
        /// </summary>
        private static readonly Dictionary<ItemObject.ItemTypeEnum, Dictionary<ArmorComponent.ArmorMaterialTypes, float>> _armorMultipliers = new Dictionary<ItemObject.ItemTypeEnum, Dictionary<ArmorComponent.ArmorMaterialTypes, float>>();
        /// <summary>
        /// Keys and values keep the Item. prefix because they are compared with, and written into,
        /// raw id attributes from the XML.
        /// </summary>
        private static readonly Dictionary<string, string> _bowToArrowMap = new Dictionary<string, string>();
        /// <summary>
        /// Equipment slots treated as weapon slots, both when finding bows and when replacing
        /// arrows.
        /// </summary>
        private static readonly string[] _weaponSlots = { "Item0", "Item1", "Item2", "Item3" };

        /// <summary>
        /// Shared harness item for dragon riders, created on first need and reused for every later
        /// roster.
        /// </summary>
        private static ItemObject _dragonSaddle = null;

        /// <summary>
        /// Works on the raw NPCCharacter element before the original reads it, so rewritten
        /// equipment rosters are what the troop is built from.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(BasicCharacterObject), "Deserialize")]
        private static void DeserializeBasicCharacterObject(MBObjectManager objectManager, XmlNode node)
        {
            if (!_rbmLoaded || !ROTSettings.RBMIntegration) { return; }

            // Only nodes tagged by TagROTContentNodes are touched; troops from other modules keep
            // their stock equipment.
            if (node.Attributes["isROT"]?.Value != "True")
            {
                return;
            }

            // The bow map must be filled before ParseEquipment looks bows up in it.
            BuildMap();

            if (node.HasChildNodes == false)
            {
                return;
            }

            // Find equipments node
            foreach (XmlNode kid in node.ChildNodes)
            {
                // Rebinds node to the Equipments child when there is one; if none is found, node
                // stays the character element and its own children are searched for rosters.
                if (kid.Name == "Equipments" || kid.Name == "equipments")
                {
                    node = kid;
                    break;
                }
            }
            if (node.HasChildNodes == false)
            {
                return;
            }

            // do both loops to hopefully remove order-of-xml dependence all at once
            foreach (XmlNode child in node.ChildNodes)
            {
                // Both capitalisations of the roster element name are accepted.
                if ((child.Name != "EquipmentRoster" && child.Name != "equipmentRoster") || child.HasChildNodes == false)
                {
                    continue;
                }

                ParseEquipment(child);
            }
        }

        /// <summary>
        /// Two passes over one equipment set: the first learns whether the Horse slot holds a
        /// dragon and which mapped bow sits in slots Item0 to Item3; the second needs both answers
        /// to add a harness and swap arrows, so the result does not depend on the order of slots in
        /// the XML.
        /// </summary>
        private static void ParseEquipment(XmlNode node)
        {
            const string HARNESSSLOT = "HorseHarness";
            const string HORSEID = "dragon";

            string cachedWeapon = null;
            bool isDragon = false;
            foreach (XmlNode kid in node.ChildNodes)
            {
                // Any horse id containing dragon counts, so dragonfly ids match as well.
                if (kid.Attributes["slot"]?.Value == "Horse" && kid.Attributes["id"]?.Value.Contains(HORSEID) == true)
                {
                    isDragon = true;
                }

                // If several mapped bows are present, the last one in document order wins.
                if (_weaponSlots.Contains(kid.Attributes["slot"]?.Value) && _bowToArrowMap.ContainsKey(kid.Attributes["id"]?.Value))
                {
                    cachedWeapon = kid.Attributes["id"]?.Value;
                }
            }

            if (string.IsNullOrEmpty(cachedWeapon) && !isDragon)
            {
                return;
            }

            bool hasHarness = false;
            foreach (XmlNode kid in node.ChildNodes)
            {
                if (isDragon && kid.Attributes["slot"]?.Value == HARNESSSLOT)
                {
                    hasHarness = true;
                }

                // MixedMaker no-longer correctly assigns arrows, so we gotta do it for them
                // Yay, more dependency injection
                if (!string.IsNullOrEmpty(cachedWeapon) && _weaponSlots.Contains(kid.Attributes["slot"]?.Value) && kid.Attributes["id"]?.Value?.Contains("arrow") == true)
                {
                    // Every weapon-slot id containing arrow is replaced, e.g. with
                    // Item.woodland_longbow in Item0, an arrow id in Item1 becomes
                    // Item.blunt_arrows.
                    kid.Attributes["id"].Value = _bowToArrowMap[cachedWeapon];
                }
            }

            // A dragon rider with no HorseHarness entry gets one appended that points at the
            // shared saddle, as Item.armored_dragon_saddle.
            if (isDragon && !hasHarness)
            {
                // Must run before the id is built, since it sets _dragonSaddle on the first call.
                CreateDragonSaddle();
                XmlNode newChild = node.OwnerDocument.CreateElement("Equipment");
                XmlAttribute slotAtt = node.OwnerDocument.CreateAttribute("slot");
                slotAtt.Value = HARNESSSLOT;
                XmlAttribute idAtt = node.OwnerDocument.CreateAttribute("id");
                idAtt.Value = "Item." + _dragonSaddle.StringId;
                newChild.Attributes.SetNamedItem(slotAtt);
                newChild.Attributes.SetNamedItem(idAtt);
                node.AppendChild(newChild);
            }
        }

        /// <summary>
        /// Handles standalone equipment sets; unlike the other prefixes it has no isROT test, so
        /// mapped bows and dragon horses in any module's Equipment node are rewritten.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(Equipment), "Deserialize")]
        private static void DeserializeEquipment(MBObjectManager objectManager, XmlNode node)
        {
            if (!_rbmLoaded || !ROTSettings.RBMIntegration) { return; }

            BuildMap();

            if (node.HasChildNodes == false)
            {
                return;
            }

            ParseEquipment(node);
        }

        /// <summary>
        /// Scales the four armor values of a tagged Armor element by the multiplier for its item
        /// type and material, truncating toward zero, then adds helmet body armor and reshapes
        /// harness armor.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(ArmorComponent), "Deserialize")]
        private static void DeserializeArmorComponent(MBObjectManager objectManager, XmlNode node)
        {
            if (!_rbmLoaded || !ROTSettings.RBMIntegration) { return; }

            if (node.Attributes["isROT"]?.Value != "True")
            {
                return;
            }

            BuildDictionary();

            // The item type comes from the Type attribute two levels up (ItemComponent, then
            // Item), parsed case-insensitively; a name that is not an ItemTypeEnum value makes
            // Enum.Parse throw.
            ItemObject.ItemTypeEnum itemType = (ItemObject.ItemTypeEnum)Enum.Parse(typeof(ItemObject.ItemTypeEnum), node.ParentNode.ParentNode.Attributes["Type"].Value, true);
            if (!_armorMultipliers.ContainsKey(itemType))
            {
                return;
            }

            ArmorComponent.ArmorMaterialTypes material = (ArmorComponent.ArmorMaterialTypes)Enum.Parse(typeof(ArmorComponent.ArmorMaterialTypes), node.Attributes["material_type"].Value, true);
            if (!_armorMultipliers[itemType].ContainsKey(material))
            {
                return;
            }

            foreach (string param in new string[] { "head_armor", "body_armor", "arm_armor", "leg_armor" })
            {
                if (node.Attributes[param] != null)
                {
                    // Example: the Plate BodyArmor multiplier 2.4 turns body_armor 20 into 48;
                    // Chainmail at 2.1 turns 15 into 31.5, stored as 31.
                    node.Attributes[param].Value = ((int)(int.Parse(node.Attributes[param].Value) * _armorMultipliers[itemType][material])).ToString();
                }
            }

            // add body armor for helmet
            if (itemType == ItemObject.ItemTypeEnum.HeadArmor)
            {
                // Helmets without body_armor get half their already scaled head armor: Leather
                // head_armor 20 becomes 25, then body_armor 12.
                if (node.Attributes["body_armor"] == null)
                {
                    XmlAttribute body = node.OwnerDocument.CreateAttribute("body_armor");
                    body.Value = ((int)(int.Parse(node.Attributes["head_armor"].Value) / 2f)).ToString();
                    node.Attributes.SetNamedItem(body);
                }
            }

            // Harness multipliers are all 1, so the loop above leaves these values as written, and
            // the armor is instead spread from body_armor by material.
            if (itemType == ItemObject.ItemTypeEnum.HorseHarness)
            {
                int defaultArmor = int.Parse(node.Attributes["body_armor"].Value);
                // Missing attributes are created here but only attached to the node by
                // SetNamedItem in a matching case, so a material outside these four adds nothing.
                XmlAttribute legs = node.Attributes["leg_armor"] ?? node.OwnerDocument.CreateAttribute("leg_armor");
                XmlAttribute arms = node.Attributes["arm_armor"] ?? node.OwnerDocument.CreateAttribute("arm_armor");
                XmlAttribute head = node.Attributes["head_armor"] ?? node.OwnerDocument.CreateAttribute("head_armor");
                switch (material)
                {
                    // Cloth keeps its body armor and zeroes the other three.
                    case ArmorComponent.ArmorMaterialTypes.Cloth:
                        legs.Value = arms.Value = head.Value = "0";
                        node.Attributes.SetNamedItem(legs);
                        node.Attributes.SetNamedItem(arms);
                        node.Attributes.SetNamedItem(head);
                        break;
                    // Leather with body_armor 50: legs and arms 5, head 15, body cut to 25.
                    case ArmorComponent.ArmorMaterialTypes.Leather:
                        legs.Value = arms.Value = ((int)(defaultArmor * 0.1f)).ToString();
                        node.Attributes["body_armor"].Value = ((int)(defaultArmor * 0.5f)).ToString();
                        head.Value = ((int)(defaultArmor * 0.3f)).ToString();
                        node.Attributes.SetNamedItem(legs);
                        node.Attributes.SetNamedItem(arms);
                        node.Attributes.SetNamedItem(head);
                        break;
                    // Chainmail: legs 90% of body armor, and with body_armor 50, arms 5 and head
                    // 10; body_armor keeps its value.
                    case ArmorComponent.ArmorMaterialTypes.Chainmail:
                        legs.Value = ((int)(defaultArmor * 0.9f)).ToString();
                        arms.Value = ((int)(defaultArmor * 0.1f)).ToString();
                        head.Value = ((int)(defaultArmor * 0.2f)).ToString();
                        node.Attributes.SetNamedItem(legs);
                        node.Attributes.SetNamedItem(arms);
                        node.Attributes.SetNamedItem(head);
                        break;
                    // Plate with body_armor 50: legs 50, arms 30, head 60, body raised to 55.
                    case ArmorComponent.ArmorMaterialTypes.Plate:
                        legs.Value = defaultArmor.ToString();
                        arms.Value = ((int)(defaultArmor * 0.6f)).ToString();
                        head.Value = ((int)(defaultArmor * 1.2f)).ToString();
                        node.Attributes["body_armor"].Value = ((int)(defaultArmor * 1.1f)).ToString();
                        node.Attributes.SetNamedItem(legs);
                        node.Attributes.SetNamedItem(arms);
                        node.Attributes.SetNamedItem(head);
                        break;
                }
            }
        }

        /// <summary>
        /// The tag it adds is what the Deserialize prefixes test for; only files whose full path
        /// contains the full ROT-Content module path get it.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(MBObjectManager), "CreateDocumentFromXmlFile")]
        private static void TagROTContentNodes(ref XmlDocument __result, string xmlPath, string xsdPath, bool forceSkipValidation = false)
        {
            if (!_rbmLoaded || !ROTSettings.RBMIntegration) { return; }

            var dirFull = System.IO.Path.GetFullPath(Utilities.GetFullModulePath("ROT-Content"));
            bool shouldUpdate = System.IO.Path.GetFullPath(xmlPath).Contains(dirFull);
            if (!shouldUpdate)
            {
                return;
            }

            XmlAttribute newAttribute = __result.CreateAttribute("isROT");
            // bool.ToString yields "True", the exact string the prefixes compare against.
            newAttribute.Value = shouldUpdate.ToString();

            // Only these element names are tagged; equipment inside a tagged NPCCharacter is
            // reached through that parent element.
            string[] boundaries = { "Weapon", "Armor", "NPCCharacter", "BladeData" };
            // Scans every element in the document, at any depth.
            foreach (XmlNode node in __result.SelectNodes("//*"))
            {
                if (boundaries.Contains(node.Name))
                {
                    node.Attributes.SetNamedItem(newAttribute);
                }
            }
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(BladeData), "Deserialize")]
        private static void DeserializeBladeData(MBObjectManager objectManager, XmlNode childNode)
        {
            if (!_rbmLoaded || !ROTSettings.RBMIntegration) { return; }

            if (childNode.Attributes["isROT"]?.Value != "True")
            {
                return;
            }

            // Only Swing and Thrust children are changed; any other child of the BladeData element
            // is left as is.
            foreach (XmlNode node in childNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "Swing":
                    case "Thrust":
                        // Blade swing and thrust damage factors are cut to 40%, e.g. 1.5 becomes
                        // 0.6; parsing and printing use the invariant culture, as the XML does.
                        float result = float.Parse(node.Attributes["damage_factor"].Value, System.Globalization.CultureInfo.InvariantCulture) * 0.4f;
                        node.Attributes["damage_factor"].Value = result.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Raises the hit points of tagged shield Weapon elements by physics material; other item
        /// types and materials are left alone.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(WeaponComponent), "Deserialize")]
        private static void DeserializeWeaponComponentData(MBObjectManager objectManager, XmlNode node)
        {
            if (!_rbmLoaded || !ROTSettings.RBMIntegration) { return; }

            if (node.Attributes["isROT"]?.Value != "True")
            {
                return;
            }

            // Same grandparent Type lookup as for armor, so the Weapon element must sit under
            // ItemComponent under an Item with a valid Type.
            var categoryType = (ItemObject.ItemTypeEnum)Enum.Parse(typeof(ItemObject.ItemTypeEnum), node.ParentNode.ParentNode.Attributes["Type"].Value, true);
            if (categoryType != ItemObject.ItemTypeEnum.Shield)
            {
                return;
            }
            if (node.Attributes["hit_points"]?.Value != null)
            {
                short hp = short.Parse(node.Attributes["hit_points"].Value);
                var material = node.Attributes["physics_material"]?.Value;
                if (material == "wood_shield")
                {
                    // wood_shield: 300 becomes 525, with any fraction dropped by the cast.
                    hp = (short)(hp * 1.75f);
                }
                if (material == "metal_shield")
                {
                    // metal_shield: 300 becomes 1200.
                    hp *= 4;
                }
                node.Attributes["hit_points"].Value = hp.ToString();
            }
        }

        /// <summary>
        /// Filled once; later calls see a non-empty map and return. Each bow id maps to the arrow
        /// id written into that troop's arrow slots.
        /// </summary>
        private static void BuildMap()
        {
            if (_bowToArrowMap.Count > 0) { return; }
            _bowToArrowMap["Item.woodland_longbow"] = "Item.blunt_arrows";
            _bowToArrowMap["Item.lowland_yew_bow"] = "Item.piercing_arrows";
            _bowToArrowMap["Item.woodland_yew_bow"] = "Item.arrow_emp_1_a";
            _bowToArrowMap["Item.steppe_war_bow"] = "Item.vlandic_arrows";
            _bowToArrowMap["Item.tribal_bow"] = "Item.vlandic_arrows";
            _bowToArrowMap["Item.steppe_heavy_bow"] = "Item.bodkin_arrows_b";
            _bowToArrowMap["Item.lowland_longbow"] = "Item.bodkin_arrows_a";
            _bowToArrowMap["Item.nordic_shortbow"] = "Item.bodkin_arrows_b";
            _bowToArrowMap["Item.composite_steppe_bow"] = "Item.bodkin_arrows_b";
            _bowToArrowMap["Item.composite_bow"] = "Item.heavy_steppe_arrows";
            _bowToArrowMap["Item.glen_ranger_bow"] = "Item.bodkin_arrows_b";
            _bowToArrowMap["Item.steppe_bow"] = "Item.barbed_arrows";
            _bowToArrowMap["Item.mountain_hunting_bow"] = "Item.steppe_arrows";
            _bowToArrowMap["Item.hunting_bow"] = "Item.range_arrows";
        }

        /// <summary>
        /// Filled once, guarded by the non-empty check. Cloth body armor at 0.7 is the only
        /// multiplier below 1, so it is the only entry that lowers armor.
        /// </summary>
        private static void BuildDictionary()
        {
            if (_armorMultipliers.Count > 0) { return; }
            // this can likely be done better idk
            _armorMultipliers[ItemObject.ItemTypeEnum.HeadArmor] = new Dictionary<ArmorComponent.ArmorMaterialTypes, float>
            {
                [ArmorComponent.ArmorMaterialTypes.Leather] = 1.25f,
                [ArmorComponent.ArmorMaterialTypes.Plate] = 2.5f,
                [ArmorComponent.ArmorMaterialTypes.Chainmail] = 1.5f,
                [ArmorComponent.ArmorMaterialTypes.Cloth] = 1.0f
            };
            _armorMultipliers[ItemObject.ItemTypeEnum.Cape] = new Dictionary<ArmorComponent.ArmorMaterialTypes, float>
            {
                [ArmorComponent.ArmorMaterialTypes.Leather] = 1.6f,
                [ArmorComponent.ArmorMaterialTypes.Plate] = 4.1f,
                [ArmorComponent.ArmorMaterialTypes.Chainmail] = 1.7f,
                [ArmorComponent.ArmorMaterialTypes.Cloth] = 1.1f
            };
            _armorMultipliers[ItemObject.ItemTypeEnum.BodyArmor] = new Dictionary<ArmorComponent.ArmorMaterialTypes, float>
            {
                [ArmorComponent.ArmorMaterialTypes.Leather] = 2.2f,
                [ArmorComponent.ArmorMaterialTypes.Plate] = 2.4f,
                [ArmorComponent.ArmorMaterialTypes.Chainmail] = 2.1f,
                [ArmorComponent.ArmorMaterialTypes.Cloth] = 0.7f
            };
            _armorMultipliers[ItemObject.ItemTypeEnum.HandArmor] = new Dictionary<ArmorComponent.ArmorMaterialTypes, float>
            {
                [ArmorComponent.ArmorMaterialTypes.Leather] = 1.3f,
                [ArmorComponent.ArmorMaterialTypes.Plate] = 2.35f,
                [ArmorComponent.ArmorMaterialTypes.Chainmail] = 1.5f,
                [ArmorComponent.ArmorMaterialTypes.Cloth] = 1.0f
            };
            _armorMultipliers[ItemObject.ItemTypeEnum.LegArmor] = new Dictionary<ArmorComponent.ArmorMaterialTypes, float>
            {
                [ArmorComponent.ArmorMaterialTypes.Leather] = 1.5f,
                [ArmorComponent.ArmorMaterialTypes.Plate] = 2.35f,
                [ArmorComponent.ArmorMaterialTypes.Chainmail] = 2.1f,
                [ArmorComponent.ArmorMaterialTypes.Cloth] = 1.0f
            };
            _armorMultipliers[ItemObject.ItemTypeEnum.HorseHarness] = new Dictionary<ArmorComponent.ArmorMaterialTypes, float>
            {
                [ArmorComponent.ArmorMaterialTypes.Leather] = 1f,
                [ArmorComponent.ArmorMaterialTypes.Plate] = 1f,
                [ArmorComponent.ArmorMaterialTypes.Chainmail] = 1f,
                [ArmorComponent.ArmorMaterialTypes.Cloth] = 1f
            };
        }

        /// <summary>
        /// Builds the saddle from an inline XML template through ItemObject.Deserialize and
        /// registers it with the current game's object manager, once per process, since the result
        /// is kept in a static field. The template has no isROT attribute, so
        /// DeserializeArmorComponent does not rescale its armor.
        /// </summary>
        private static void CreateDragonSaddle()
        {
            if (_dragonSaddle != null) { return; }

            var itemXmlTemplate = @"<Item id=""armored_dragon_saddle""
          name=""Armored Dragon Saddle""
          mesh=""none""
          weight=""80""
          appearance=""1""
          difficulty=""0""
          value=""100000""
          Type=""HorseHarness""
          culture=""Culture.ghiscari"">
        <ItemComponent>
            <Armor body_armor=""1000""
                   head_armor=""300""
                   arm_armor=""1000""
                   leg_armor=""1000""
                   mane_cover_type=""all""
                   family_type=""3""
                   modifier_group=""plate""
                   material_type=""Plate""/>
        </ItemComponent>
        <Flags Civilian=""true""/>
    </Item>";

            var itemNode = new XmlDocument();
            itemNode.LoadXml(itemXmlTemplate);
            var tempNode = itemNode.DocumentElement;
            var itemObj = new ItemObject();
            itemObj.Deserialize(Game.Current.ObjectManager, tempNode);
            Game.Current.ObjectManager.RegisterPresumedObject(itemObj);
            _dragonSaddle = itemObj;
        }
    }
}
