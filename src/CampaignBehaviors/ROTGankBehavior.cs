/*
 * Lets the player take a listed special weapon, or one of Daenerys's dragons, from a hero held in
 * the main party's prison roster, through two conversation options. Setup loads the weapon ids
 * from weapons.txt and registers player lines whose conditions call CanTake. CanTake stores the
 * matching slot in _specialWeaponSlot, and TakeWeapon empties that slot in the consequence. Taken
 * non-dragon items are kept in _stolenItems, and the hero gets a random replacement of the same
 * type. Dragon ids reach _stolenDragons through an event listener. When Daenerys is released she
 * may get an untaken dragon back, and both lists are saved with the campaign.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.LinQuick;
using TaleWorlds.Localization;
using TaleWorlds.ModuleManager;
using TaleWorlds.ObjectSystem;
using TaleWorlds.ScreenSystem;

namespace ROT.CampaignBehaviors
{
    public class ROTGankBehavior : CampaignBehaviorBase
    {
        /// <summary>
        /// Items taken from heroes, excluding dragons. GetRandomItem skips these by StringId, so a
        /// stolen item is not handed out again as a replacement.
        /// </summary>
        private List<ItemObject> _stolenItems = new List<ItemObject>();
        /// <summary>
        /// Expression-bodied, so each read builds a new list. Its order decides which dragon
        /// OnHeroPrisonerReleased gives back first.
        /// </summary>
        private List<string> _dragons => new List<string>
        {
            "dragon_black",
            "dragon_brown",
            "dragon_green"
        };
        /// <summary>
        /// String ids of dragons already taken. They are added by the StealDaenerysDragonEvent
        /// listener and saved in SyncData.
        /// </summary>
        private List<string> _stolenDragons = new List<string>();

        /// <summary>
        /// Set as a side effect of the latest successful CanTake call, and read by TakeWeapon. A
        /// condition check must therefore run right before each take.
        /// </summary>
        private EquipmentIndex _specialWeaponSlot;
        /// <summary>
        /// Rebuilt from the file at every session launch and not saved. GetRandomItem also reads
        /// it, so it must be loaded before any replacement is picked.
        /// </summary>
        private List<string> _specialWeapons;


        public override void RegisterEvents()
        {
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, Setup);
            CampaignEvents.HeroPrisonerReleased.AddNonSerializedListener(this, OnHeroPrisonerReleased);
            // Records the dragon's StringId whenever the event fires, so that dragon is not given
            // back on release.
            ROTEvents.StealDaenerysDragonEvent.AddNonSerializedListener(this, dragon => _stolenDragons.Add(dragon.StringId));
        }

        private void OnHeroPrisonerReleased(Hero prisoner, PartyBase party, IFaction capturerFaction, EndCaptivityDetail detail)
        {
            // On release, Daenerys gets one untaken dragon back in the horse slot, but only if that
            // slot is empty; once all three are stolen she gets none.
            if (prisoner == Misc.ROTLords.DaenerysTargaryen)
            {
                // Any item with a string id counts as occupying the horse slot, so a mount or
                // dragon she already has is never overwritten.
                if (prisoner.BattleEquipment[EquipmentIndex.Horse].Item?.StringId != null)
                    return;

                // Example: with dragon_black stolen, Except leaves brown and green, and
                // FirstOrDefault returns dragon_brown. When all three are stolen it returns null.
                var availableDragon = _dragons.Except(_stolenDragons).FirstOrDefault();

                if (availableDragon != null)
                {
                    // Looks the item up by exact StringId, skipping null objects and null ids.
                    var item = Campaign.Current.ObjectManager.GetObject<ItemObject>(i => i != null && i.StringId != null && i.StringId == availableDragon);

                    prisoner.BattleEquipment[EquipmentIndex.Horse] = new EquipmentElement(item);
                }
            }
        }

        private void Setup(CampaignGameStarter gameStarter)
        {
            // Expects one item id per line in the ROT-Content module folder. ReadAllLines throws
            // if the file is missing, which stops Setup before any dialog line is added.
            _specialWeapons = new List<string>(File.ReadAllLines(Path.Combine(ModuleHelper.GetModuleFullPath("ROT-Content"), "weapons.txt")));

            // Weapons
            #region takeWeapon
            {
                // Captured by both lambdas. The consequence sets it after the take, and the NPC
                // reply's condition reads it to decide whether that line can play.
                bool tookWeapon = false;
                gameStarter.AddPlayerLine(
                    "takeWeapon",
                    "hero_main_options",
                    "takeWeapon",
                    new TextObject("{=ROTGqMMHfJpF}Your equipment belongs to me now.").ToString(),
                    CanTakeWeapon,
                    () =>
                    {
                        // Runs the check again so _specialWeaponSlot points at this hero's
                        // matching slot right before TakeWeapon reads it.
                        CanTakeWeapon();

                        TakeWeapon();
                        tookWeapon = true;
                    },
                    100
                );

                gameStarter.AddDialogLine(
                    "youTookMyWeapon",
                    "takeWeapon",
                    "",
                    new TextObject("{=ROTu5HAJjOFG}You'll regret that![if:idle_angry]").ToString(),
                    () => tookWeapon,
                    null,
                    100
                );
            }
            #endregion

            // Dragons
            #region takeDragon
            {
                // Works like tookWeapon, but for the dragon reply line.
                bool tookDragon = false;

                gameStarter.AddPlayerLine(
                    "takeDragon",
                    "hero_main_options",
                    "takeDragon",
                    new TextObject("{=ROTxHQ3EmPlL}Your dragon will fight for me now.").ToString(),
                    CanTakeDragon,
                    () =>
                    {
                        // Runs again for the same reason as in the weapon option: CanTake stores
                        // the dragon's slot for TakeWeapon.
                        CanTakeDragon();

                        // Dragons share the weapon logic; TakeWeapon tells them apart by checking
                        // the id against _dragons.
                        TakeWeapon();
                        tookDragon = true;
                    },
                    100
                );

                gameStarter.AddDialogLine(
                    "youTookMyDragon",
                    "takeDragon",
                    "",
                    new TextObject("{=ROTH6lNdWMkj}YOU'LL PAY IN FIRE AND BLOOD![if:idle_angry][ib:aggressive]").ToString(),
                    () => tookDragon,
                    null,
                    100
                );
            }
            #endregion
        }

        private void TakeWeapon()
        {
            // Read before the slot is cleared, because the preview panel, the roster entry, the
            // message and the dragon check all use it.
            var item = Hero.OneToOneConversationHero.BattleEquipment[_specialWeaponSlot];
            var panel = new ViewModels.GankPreviewPanel(item);
            ScreenManager.TopScreen.AddLayer(panel.layer);

            Hero.OneToOneConversationHero.BattleEquipment[_specialWeaponSlot] = new EquipmentElement();
            // Adds one copy of the base item to the party inventory. The element's modifier is not
            // passed on.
            MobileParty.MainParty.ItemRoster.Add(new ItemRosterElement(item.Item));

            TextObject messageText = new TextObject("{=ROTQlRDILQWL}You took {WEAPON} from {HERO}")
                        .SetTextVariable("WEAPON", item.Item.Name)
                        .SetTextVariable("HERO", Hero.OneToOneConversationHero.Name);

            MBInformationManager.AddQuickInformation(messageText);

            // Every take costs 100 relation with the captive, whichever item it is.
            ChangeRelationAction.ApplyRelationChangeBetweenHeroes(Hero.MainHero, Hero.OneToOneConversationHero, -100, true);

            // Dragons are passed to the event and get no replacement, so Daenerys's slot stays
            // empty until her release.
            if (_dragons.Contains(item.Item.StringId))
            {
                ROTEvents.OnStealDaenerysDragon(item.Item);
            }
            else
            {
                _stolenItems.Add(item.Item);
                // Refills the emptied slot with a random item of the same ItemTypeEnum, chosen for
                // the hero's culture.
                Hero.OneToOneConversationHero.BattleEquipment[_specialWeaponSlot] = GetRandomItem(Hero.OneToOneConversationHero.CharacterObject, item.Item.Type);
            }
        }

        /// <summary>
        /// Checks slots 0 through 11 in order and stops at the first item whose StringId is in ids.
        /// An empty or id-less slot is skipped, and false leaves _specialWeaponSlot unchanged.
        /// </summary>
        private bool CanTake(List<string> ids)
        {
            for (int i = 0; i < 12; i++)
            {
                var slot = Hero.OneToOneConversationHero.BattleEquipment[i];

                if (slot.Item?.StringId == null)
                    continue;

                if (ids.Contains(slot.Item.StringId))
                {
                    _specialWeaponSlot = (EquipmentIndex)i;
                    return true;
                }
            }

            return false;
        }

        private bool CanTakeWeapon()
        {
            // Only heroes held in the main party's prison roster can be robbed.
            if (!IsPrisoner(CharacterObject.OneToOneConversationCharacter))
                return false;

            return CanTake(_specialWeapons);
        }

        private bool CanTakeDragon()
        {
            // The dragon option also requires the conversation partner to be Daenerys herself.
            if (!IsPrisoner(CharacterObject.OneToOneConversationCharacter) || Hero.OneToOneConversationHero != Misc.ROTLords.DaenerysTargaryen)
                return false;

            return CanTake(_dragons);
        }

        private bool IsPrisoner(CharacterObject character)
        {
            // A missing or empty prison roster means no captive can match.
            if (MobileParty.MainParty?.PrisonRoster == null || MobileParty.MainParty.PrisonRoster.Count == 0)
                return false;

            if (MobileParty.MainParty.PrisonRoster.GetTroopRoster().AnyQ(e => e.Character.Equals(character)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Picks one item of the given type by weighted reservoir sampling. Each candidate replaces
        /// the current choice with chance weight/(totalWeight+weight), so the final pick is
        /// proportional to its weight.
        /// </summary>
        private EquipmentElement GetRandomItem(CharacterObject character, ItemObject.ItemTypeEnum type, bool anyCulture = false)
        {
            // Sorted by tier and then value. The sampling makes each item's odds depend only on
            // its weight, not on its position in the list.
            List<ItemObject> list = (from i in Game.Current.ObjectManager.GetObjectTypeList<ItemObject>() where i != null && i.Type.Equals(type) orderby i.Tier, i.Value select i).ToList();
            float totalWeight = 0f;
            ItemObject chosenItem = null;
            foreach (ItemObject item in list)
            {
                // Items with no culture id can never be chosen, not even when anyCulture is true.
                if (item?.Culture?.StringId == null)
                    continue;

                // Listed special weapons and previously stolen items are left out, so a
                // replacement is never another item worth taking.
                if (_specialWeapons.Contains(item.StringId))
                    continue;

                if (_stolenItems.Any(i => i.StringId == item.StringId))
                    continue;

                // Items of the neutral culture count as a match for every character.
                bool matchesCulture = character.Culture.Equals(item.Culture) || item.Culture.StringId == "neutral_culture";
                if (matchesCulture || anyCulture)
                {
                    // Cheaper items weigh more, and values below 100 are treated as 100. Example:
                    // value 50 gives 1/200 = 0.005, while value 900 gives 1/1000 = 0.001, five
                    // times less likely.
                    float weight = 1f / (MathF.Max(100, item.Value) + 100.0f);
                    if (MBRandom.RandomFloat * (totalWeight + weight) >= totalWeight)
                    {
                        chosenItem = item;
                    }
                    totalWeight += weight;
                }
            }
            ItemModifierGroup itemModifierGroup = chosenItem?.ItemComponent?.ItemModifierGroup;
            // A random quality modifier from the item's group, or null when there is no item or
            // group.
            ItemModifier itemModifier = itemModifierGroup?.GetRandomItemModifierProductionScoreBased();

            // The second pass returns even when nothing was found, which gives an element with a
            // null item.
            if (chosenItem != null || anyCulture)
            {
                return new EquipmentElement(chosenItem, itemModifier, null, false);
            }
            else
            {
                // When no item matches the culture, it searches once more across all cultures. The
                // recursion is at most one level deep, because that call has anyCulture set.
                return GetRandomItem(character, type, true);
            }
        }

        /// <summary>
        /// Compares by StringId, so a different ItemObject instance with the same id still counts
        /// as stolen.
        /// </summary>
        internal bool IsStolen(string item) => _stolenItems.Any(i => i.StringId == item);

        /// <summary>
        /// Only the two stolen lists are saved. The slot is found again by CanTake, and the weapon
        /// list is reread by Setup.
        /// </summary>
        public override void SyncData(IDataStore dataStore)
        {
            dataStore.SyncData("_stolenDragons", ref _stolenDragons);
            dataStore.SyncData("_stolenItems", ref _stolenItems);
        }
    }
}
