/*
 * Adds four traders to fixed settlements and lets smiths upgrade the player clan's gear for a
 * price. OnSessionLaunched looks up the game objects, registers the dialogs and adds menu options.
 * The traders are placed in their settlements whenever location characters spawn. Each trader's
 * menu option stays greyed out until that trader's flag is set, either by the first line of their
 * dialog or by UnlockTraders. SyncData stores the flags. The upgrade dialog works in steps: pick a
 * piece of gear, held in _lastSelectedEquipment, then pick a higher-quality modifier, which is
 * applied and paid for to the workshop owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using SandBox.CampaignBehaviors;
using SandBox.Conversation;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.CampaignSystem.Settlements.Workshops;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ObjectSystem;
using SandBox;
using ROT.Misc;

namespace ROT.CampaignBehaviors
{
    internal partial class ROTTownTradersBehavior : CampaignBehaviorBase
    {
        /// <summary>
        /// These flags belong to the campaign's instance of the behavior, so a new campaign starts
        /// with them unset. SyncData saves and loads them with each campaign save.
        /// </summary>
        private bool _pycelleMet = false;
        private bool _thorzakMet = false;
        private bool _magMet = false;
        private bool _brendelMet = false;
        
        /// <summary>
        /// Price per unit in gold. Each purchase multiplies it by the chosen count, so 25 Unsullied
        /// cost 25 * 1000 = 25000.
        /// </summary>
        private static readonly int _poppyCost = 1000;
        private static readonly int _unsulliedCost = 1000;
        private static readonly int _giantCost = 10000;
        private static readonly int _goldenCompanyCost = 200;

        /// <summary>
        /// These are static and start unset. OnSessionLaunched looks them up again at every session
        /// launch, so the dialogs and menus must not read them before that.
        /// </summary>
        private static ItemObject _poppy;
        private static CharacterObject _unsullied;
        private static CharacterObject _goldenCompany;
        private static CharacterObject _giant;
        private static CharacterObject _septon;
        private static CharacterObject _goodmaster;
        private static CharacterObject _mag;
        private static CharacterObject _brendel;

        /// <summary>
        /// Holds the hero, the equipment element and its slot from the gear step of the upgrade
        /// dialog. The response line, the quality line and its purchase step all read it, so it
        /// must be set before the quality step runs.
        /// </summary>
        private (Hero,EquipmentElement,EquipmentIndex) _lastSelectedEquipment;
        
        private WorkshopsCharactersCampaignBehavior _workshopCharactersBehavior;
        /// <summary>
        /// Looks up the base game's workshop character behavior on first use and keeps it in the
        /// field, so FindCurrentWorkshop only searches for it once.
        /// </summary>
        private WorkshopsCharactersCampaignBehavior WorkshopCharactersBehavior
        {
            get
            {
                if (_workshopCharactersBehavior == null) _workshopCharactersBehavior = Campaign.Current.GetCampaignBehavior<WorkshopsCharactersCampaignBehavior>();
                return _workshopCharactersBehavior;
            }
        }
        public override void RegisterEvents()
        {
            // These listeners are registered as non-serialized, so RegisterEvents must add them
            // again each time the behavior is created.
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);
            CampaignEvents.LocationCharactersAreReadyToSpawnEvent.AddNonSerializedListener(this, LocationCharactersAreReadyToSpawn);
        }

        /// <summary>
        /// The point counts passed in are ignored. Only the current settlement matters.
        /// </summary>
        private void LocationCharactersAreReadyToSpawn(Dictionary<string, int> unusedUsablePointCount)
        {
            AddNPCs(Settlement.CurrentSettlement);
        }

        /// <summary>
        /// Each trader keeps to his own settlement: Maester Pycelle and Good Master Thorzak in the
        /// lord's hall, Mag and Brendel in the tavern.
        /// </summary>
        private void AddNPCs(Settlement settlement)
        {
            // Settlements with no location complex have no lordshall or tavern to place a trader
            // in, so nothing is added.
            if (settlement?.LocationComplex == null)
                return;

            // Only these four settlement ids have a trader; any other settlement falls through and
            // nothing is added.
            switch (settlement.StringId)
            {
                case "ROT_castle61":
                    ROTUtilities.AddToLocation(settlement.LocationComplex.GetLocationWithId("lordshall"), _septon, "sp_notable");
                    break;
                case "town_A2":
                    ROTUtilities.AddToLocation(settlement.LocationComplex.GetLocationWithId("lordshall"), _goodmaster, "sp_notable");
                    break;
                case "town_S6":
                    ROTUtilities.AddToLocation(settlement.LocationComplex.GetLocationWithId("tavern"), _mag, "sp_tavern_townsman");
                    break;
                case "town_ES2":
                    ROTUtilities.AddToLocation(settlement.LocationComplex.GetLocationWithId("tavern"), _brendel, "sp_tavern_townsman");
                    break;
            }
        }

        /// <summary>
        /// The keys are the names under which the flags go into the save. Renaming a key means
        /// older saves no longer supply that flag.
        /// </summary>
        public override void SyncData(IDataStore dataStore)
        {
            dataStore.SyncData("pycelleMet", ref _pycelleMet);
            dataStore.SyncData("thorzakMet", ref _thorzakMet);
            dataStore.SyncData("magMet", ref _magMet);
            dataStore.SyncData("brendelMet", ref _brendelMet);
        }

        /// <summary>
        /// Sets all four flags at once, so every trader's menu option becomes usable without the
        /// player speaking to them first.
        /// </summary>
        internal void UnlockTraders()
        {
            _pycelleMet = true;
            _thorzakMet = true;
            _magMet = true;
            _brendelMet = true;
        }

        private void OnSessionLaunched(CampaignGameStarter starter)
        {
            // These lookups go by string id. An id with no matching object leaves its field
            // unresolved, and the dialogs, images and menu tooltips that use it then have nothing
            // to work with.
            _poppy = MBObjectManager.Instance.GetObject<ItemObject>("poppy");
            _unsullied = MBObjectManager.Instance.GetObject<CharacterObject>("unsullied");
            _giant = MBObjectManager.Instance.GetObject<CharacterObject>("giant");
            _septon = MBObjectManager.Instance.GetObject<CharacterObject>("septon");
            _goldenCompany = MBObjectManager.Instance.GetObject<CharacterObject>("golden_recruit");
            _goodmaster = MBObjectManager.Instance.GetObject<CharacterObject>("goodmaster");
            _mag = MBObjectManager.Instance.GetObject<CharacterObject>("mag");
            _brendel = MBObjectManager.Instance.GetObject<CharacterObject>("brendel");

            // The dialogs are registered after the lookups because their callbacks use the
            // resolved items and characters.
            AddTraderDialogs(starter);
            AddWorkshopDialogs(starter);
            
            // The condition does two things. It returns true only in ROT_castle61, so the option
            // is hidden elsewhere. If Pycelle has not been met, it keeps the option visible but
            // disabled, with a tooltip naming him.
            starter.AddGameMenuOption("castle_keep", "speak_to_maester_pycelle", "{=ROT11KAY6cty}Speak to Maester Pycelle", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Conversation;

                if (!_pycelleMet)
                {
                    args.IsEnabled = false;
                    args.Tooltip = new TextObject("{=ROTcRLX64O8}You must meet with {CHARACTER} at least once to use this option.").SetTextVariable("CHARACTER", _septon.Name);
                }

                return Settlement.CurrentSettlement.StringId == "ROT_castle61";
            }, delegate(MenuCallbackArgs args)
            {
                // The trader is added to the location again before the mission opens, so he is
                // placed even if no spawn event ran for this visit.
                AddNPCs(Settlement.CurrentSettlement);
                
                int wallLevel = Settlement.CurrentSettlement.Town.GetWallLevel();
                var lordshall = Settlement.CurrentSettlement.LocationComplex.GetLocationWithId("lordshall");
                string sceneName = lordshall.GetSceneName(wallLevel);
                // The lordshall scene is chosen by the town's wall level, and Pycelle is passed as
                // the character to talk to when the mission opens.
                CampaignMission.OpenTownCenterMission(sceneName, lordshall, _septon, wallLevel);
            });
            // Same pattern as Pycelle's option, but for town_A2's lordshall, gated by _thorzakMet.
            starter.AddGameMenuOption("town_keep", "speak_to_good_master_thorzak", "{=ROTsed73GMaL}Speak to Good Master Thorzak", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Conversation;

                if (!_thorzakMet)
                {
                    args.IsEnabled = false;
                    args.Tooltip = new TextObject("{=ROTcRLX64O8}You must meet with {CHARACTER} at least once to use this option.").SetTextVariable("CHARACTER", _goodmaster.Name);
                }

                return Settlement.CurrentSettlement.StringId == "town_A2";
            }, delegate(MenuCallbackArgs args)
            {
                AddNPCs(Settlement.CurrentSettlement);

                int wallLevel = Settlement.CurrentSettlement.Town.GetWallLevel();
                var lordshall = Settlement.CurrentSettlement.LocationComplex.GetLocationWithId("lordshall");
                string sceneName = lordshall.GetSceneName(wallLevel);
                CampaignMission.OpenTownCenterMission(sceneName, lordshall, _goodmaster, wallLevel);
            });
            // This option and Brendel's below both go on the backstreet menu and open the tavern
            // scene instead of the lordshall. Each one appears only in its own town.
            starter.AddGameMenuOption("town_backstreet", "speak_to_mag", "{=ROTsed73GMag}Speak to Mag Mar Tun Doh Weg", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Conversation;

                if (!_magMet)
                {
                    args.IsEnabled = false;
                    args.Tooltip = new TextObject("{=ROTcRLX64O8}You must meet with {CHARACTER} at least once to use this option.").SetTextVariable("CHARACTER", _mag.Name);
                }

                return Settlement.CurrentSettlement.StringId == "town_S6";
            }, delegate(MenuCallbackArgs args)
            {
                AddNPCs(Settlement.CurrentSettlement);

                int wallLevel = Settlement.CurrentSettlement.Town.GetWallLevel();
                var tavern = Settlement.CurrentSettlement.LocationComplex.GetLocationWithId("tavern");
                string sceneName = tavern.GetSceneName(wallLevel);
                CampaignMission.OpenTownCenterMission(sceneName, tavern, _mag, wallLevel);
            });
            
            starter.AddGameMenuOption("town_backstreet", "speak_to_brendel", "{=ROTsed73Gbren}Speak to Brendel Byrne", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Conversation;

                if (!_brendelMet)
                {
                    args.IsEnabled = false;
                    args.Tooltip = new TextObject("{=ROTcRLX64O8}You must meet with {CHARACTER} at least once to use this option.").SetTextVariable("CHARACTER", _brendel.Name);
                }

                return Settlement.CurrentSettlement.StringId == "town_ES2";
            }, delegate(MenuCallbackArgs args)
            {
                AddNPCs(Settlement.CurrentSettlement);

                int wallLevel = Settlement.CurrentSettlement.Town.GetWallLevel();
                var tavern = Settlement.CurrentSettlement.LocationComplex.GetLocationWithId("tavern");
                string sceneName = tavern.GetSceneName(wallLevel);
                CampaignMission.OpenTownCenterMission(sceneName, tavern, _brendel, wallLevel);
            });
        }
        
        /// <summary>
        /// The upgrade line is offered only when the conversation partner is a weaponsmith standing
        /// in a workshop whose type id is smithy, tannery or wood_WorkshopType. Any other workshop,
        /// or no workshop, hides the line.
        /// </summary>
        private bool InquireUpgradeGearCondition()
        {
            if (CharacterObject.OneToOneConversationCharacter.Occupation == Occupation.Weaponsmith)
            {
                var match = FindCurrentWorkshop(ConversationMission.OneToOneConversationAgent);
                // The null-conditional check returns false when no workshop is found, instead of
                // failing on the type id.
                if (match?.WorkshopType != null && (match.WorkshopType.StringId == "smithy" || match.WorkshopType.StringId == "tannery" || match.WorkshopType.StringId == "wood_WorkshopType"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs when the player picks the upgrade line. It fills the repeated gear list with the
        /// items the current workshop can work on.
        /// </summary>
        private void InquireUpgradeGearConsequence()
        {
            var match = FindCurrentWorkshop(ConversationMission.OneToOneConversationAgent);
            var upgradableItems = FindUpgradableItems(match);
            // Each entry is a (Hero, EquipmentElement, EquipmentIndex) tuple. The 5 limits how
            // many are shown before the Show more... line.
            ConversationSentence.SetObjectsToRepeatOver(upgradableItems, 5);
        }
        
        private void AddWorkshopDialogs(CampaignGameStarter starter)
        {
            //Armorer Dialog
            starter.AddPlayerLine("inquire_upgrade_gear_affixes", "shopworker_npc_player", "upgrade_gear_affixes_response", "{=ROTXZTcIdPC}I'm interested in upgrading some of my equipment.", InquireUpgradeGearCondition, InquireUpgradeGearConsequence);
            // The same upgrade line is reachable from two tokens, one for a shop worker and one
            // for the generic player options, and both lead into the same response.
            starter.AddPlayerLine("inquire_upgrade_gear_affixes_owner", "player_options", "upgrade_gear_affixes_response", "{=ROTXZTcIdPC}I'm interested in upgrading some of my equipment.", InquireUpgradeGearCondition, InquireUpgradeGearConsequence);

            starter.AddDialogLine("upgrade_gear_affixes_response", "upgrade_gear_affixes_response", "choose_gear_to_upgrade", "{=ROTnu1T5SP7}Aye, we can do that. What equipment did you have in mind?", null, null);
            // Nevermind returns the conversation to the start_2 token without changing anything.
            starter.AddPlayerLine("nevermind_gear_upgrade", "choose_gear_to_upgrade", "start_2", "{=ROTb6IG81xU}Nevermind.", null, null);

            // Repeatable line that lists the gear. Show more... goes back to
            // upgrade_gear_affixes_response to show the next batch.
            starter.AddRepeatablePlayerLine("choose_gear_to_upgrade", "choose_gear_to_upgrade", "choose_gear_to_upgrade_response", "{=!}{ITEM}", "{=ROTTfGWXBYi}Show more...", "upgrade_gear_affixes_response", delegate
            {
                // The condition runs once per repeat object. A null object means there is no entry
                // to show.
                if (ConversationSentence.CurrentProcessedRepeatObject == null)
                    return false;

                (Hero, EquipmentElement, EquipmentIndex) item = ((Hero, EquipmentElement, EquipmentIndex)) ConversationSentence.CurrentProcessedRepeatObject;
                // Gear worn by a clan member other than the player gets that hero's name appended,
                // so identical items can be told apart.
                string text = item.Item2.GetModifiedItemName() + (item.Item1 != Hero.MainHero ? " (Equipped by " + item.Item1.Name + ")" : "");
                ConversationSentence.SelectedRepeatLine.SetTextVariable("ITEM", text);
                return true;
            },delegate
            {
                // Keeps the picked tuple for the later steps, then swaps the repeat list over to
                // modifiers.
                _lastSelectedEquipment = ((Hero, EquipmentElement, EquipmentIndex))ConversationSentence.SelectedRepeatObject;
                var currentQuality = FindCurrentItemQuality(_lastSelectedEquipment.Item2);
                // Only modifiers with a higher quality than the current one are offered, best
                // first. For a Common item that means Fine and above, and a modifier-less item
                // counts as Common.
                ConversationSentence.SetObjectsToRepeatOver(
                    _lastSelectedEquipment.Item2.Item.ItemComponent.ItemModifierGroup.ItemModifiers.Where(m => m.ItemQuality > currentQuality).OrderByDescending(m => m.ItemQuality).ToList(), 5);
            });
            
            // The smith's reply text is chosen by the item's current quality, so it is worked out
            // from _lastSelectedEquipment before the quality list is shown.
            starter.AddDialogLine("choose_gear_to_upgrade_response", "choose_gear_to_upgrade_response", "choose_quality_level", "{=!}{RESP}", delegate
            {
                ItemQuality currentQuality = FindCurrentItemQuality(_lastSelectedEquipment.Item2);
                switch (currentQuality)
                {
                    case ItemQuality.Poor:
                        MBTextManager.SetTextVariable("RESP", new TextObject("{=ROTXDF3w0cV}Might as well start from scratch than use this thing, but it's your money.[if:convo_normal]"));
                        break;
                    case ItemQuality.Inferior:
                        MBTextManager.SetTextVariable("RESP", new TextObject("{=ROTbbcNJZ68}Well it's not much to work with, but I'm sure we can do something for ya.[if:convo_pondering]"));
                        break;
                    case ItemQuality.Common:
                        MBTextManager.SetTextVariable("RESP", new TextObject("{=ROTlzW4IgEJ}Let me talk to the lads in the back and see what we can do with this.[ib:confident][if:convo_thinking]"));
                        break;
                    case ItemQuality.Fine:
                        MBTextManager.SetTextVariable("RESP", new TextObject("{=ROTjLQ3WIIO}We've just received a shipment of high quality materials that would work perfectly to improve this equipment.[ib:confident2][if:convo_relaxed_happy]"));
                        break;
                    case ItemQuality.Masterwork:
                        MBTextManager.SetTextVariable("RESP", new TextObject("{=ROTCE8SBNK2}This is a piece of artwork already, but for the right price we could make it a legend.[ib:normal2][if:convo_astonished]"));
                        break;
                }
                return true;
            }, null);

            // Backs out of the quality choice without paying or changing the item.
            starter.AddPlayerLine("nevermind_quality_level", "choose_quality_level", "start_2", "{=ROTb6IG81xU}Nevermind.", null, null);
            // Each entry is one ItemModifier from the list set in the gear step. Picking one
            // returns the conversation to start_2.
            starter.AddRepeatablePlayerLine("choose_quality_level", "choose_quality_level", "start_2", "{=!}{QUALITY}", "{=ROTTfGWXBYi}Show more...", "choose_gear_to_upgrade_response", delegate
                {
                    if (ConversationSentence.CurrentProcessedRepeatObject == null)
                        return false;

                    ItemModifier modifier = ConversationSentence.CurrentProcessedRepeatObject as ItemModifier;
                    int cost = FindUpgradeCost(_lastSelectedEquipment.Item2, modifier);
                    // Clears the ITEMNAME variable in the modifier's name so only the quality word
                    // shows, for example "Fine ({GOLD_ICON}1000)".
                    modifier.Name.SetTextVariable("ITEMNAME", "");
                    string text = modifier.Name + " ({GOLD_ICON}" + cost + ")";
                    ConversationSentence.SelectedRepeatLine.SetTextVariable("QUALITY", text);
                    return true;
                },
                delegate
                {
                    TextObject itemName = _lastSelectedEquipment.Item2.GetModifiedItemName();
                    ItemModifier modifier = (ItemModifier) ConversationSentence.SelectedRepeatObject;
                    int cost = FindUpgradeCost(_lastSelectedEquipment.Item2, modifier);
                    // The modifier is set on the stored element. For a hero's gear, that element
                    // is then written back into the hero's battle equipment at the stored slot.
                    _lastSelectedEquipment.Item2.SetModifier(modifier);
                    if (_lastSelectedEquipment.Item1 != null)
                    {
                        _lastSelectedEquipment.Item1.BattleEquipment[_lastSelectedEquipment.Item3] = _lastSelectedEquipment.Item2;
                    }

                    // Payment goes to the owner of the workshop the smith stands in.
                    var workshop = FindCurrentWorkshop(ConversationMission.OneToOneConversationAgent);
                    // When the player owns the workshop, the receiver is null, so the gold is
                    // spent without going to any other hero.
                    var goldReceiver = workshop.Owner == Hero.MainHero ? null : workshop.Owner;
                    GiveGoldAction.ApplyBetweenCharacters(Hero.MainHero, goldReceiver, cost);
                    InformationManager.DisplayMessage(new InformationMessage(itemName + " upgraded to " + _lastSelectedEquipment.Item2.GetModifiedItemName() + "!"));
                },
                delegate(out TextObject explanation)
                {
                    // Clickable condition. The explanation must be assigned on every path because
                    // it is an out parameter.
                    explanation = new TextObject();
                    if (ConversationSentence.CurrentProcessedRepeatObject == null)
                        return false;

                    ItemModifier modifier = ConversationSentence.CurrentProcessedRepeatObject as ItemModifier;
                    int cost = FindUpgradeCost(_lastSelectedEquipment.Item2, modifier);
                    // An option the player can't afford stays listed but cannot be clicked, and
                    // shows "Not enough gold!".
                    if (Hero.MainHero.Gold < cost)
                    {
                        explanation = new TextObject("{=ROTrku751rS}Not enough gold!");
                        return false;
                    }

                    return true;
                });
        }

        /// <summary>
        /// Each trader's chain starts from the start token and is guarded by the conversation
        /// character's string id. The first player line sets that trader's met flag, which unlocks
        /// the matching menu option.
        /// </summary>
        private void AddTraderDialogs(CampaignGameStarter starter)
        {
            // Pycelle's milk
            starter.AddPlayerLine("septon_ask_poppy", "start", "septon_talk", "{=pycelle1}Can you sell me milk of the poppy my good maester?", () => CharacterObject.OneToOneConversationCharacter.StringId == "septon", () => _pycelleMet = true);
            starter.AddDialogLine("septon_talk_poppy", "septon_talk", "septon_talk2", "{=pycelle2}I only have the best, fit for kings, it will not come cheap.",
                () => CharacterObject.OneToOneConversationCharacter.StringId == "septon", null);
            starter.AddPlayerLine("septon_talk3", "septon_talk2", "septon_talk4", "{=pycelle3}Sure, hand it over.", null, delegate
            {
                string text = new TextObject("{=ROTJ2Z3yVQd}How many {ITEM} would you like to buy?").SetTextVariable("ITEM", _poppy.Name).ToString();
                // Offers fixed batch sizes. A batch is enabled only if the player's gold covers
                // the total. With 3000 gold, only 1 bottle at 1000 can be picked.
                List<InquiryElement> elements = new[] {1, 5, 10, 25, 50, 100}.ToList().ConvertAll(i => new InquiryElement(i, i.ToString(), new ImageIdentifier(_poppy, ""), Hero.MainHero.Gold >= _poppyCost * i, new TextObject("{=!}{GOLD_ICON}" + _poppyCost * i).ToString()));
                // The inquiry allows exactly one selection (minimum and maximum both 1). The
                // callback gets the selected elements.
                MBInformationManager.ShowMultiSelectionInquiry(new MultiSelectionInquiryData(text, string.Empty, elements, true, 1, 1, GameTexts.FindText("str_done").ToString(), GameTexts.FindText("str_cancel").ToString(), selected =>
                {
                    // Nothing is charged or added when the selection comes back empty.
                    if (selected.Count == 0)
                        return;

                    int amount = (int) selected.First().Identifier;
                    // The charge is a negative amount paid to the player with no giver, so the
                    // player's gold drops by price times count. For 5 bottles that is 5000.
                    GiveGoldAction.ApplyBetweenCharacters(null, Hero.MainHero, -_poppyCost * amount);
                    // Poppy is an item, so it goes into the party's item roster, while the traders
                    // further down add troops to the member roster.
                    MobileParty.MainParty.ItemRoster.AddToCounts(_poppy, amount);
                }, null));
            });
            starter.AddDialogLine("septon_talk8", "septon_talk4", "end", "{=pycelle4}Thank you.", () => CharacterObject.OneToOneConversationCharacter.StringId == "septon", null);
            starter.AddPlayerLine("septon_talk5", "septon_talk2", "septon_talk6", "{=pycelle5}Nah, I am running a little short.", null, null);
            starter.AddDialogLine("septon_talk7", "septon_talk6", "end", "{=pycelle6}You'll be back.", () => CharacterObject.OneToOneConversationCharacter.StringId == "septon", null);

            // Master (Thorzak) purchase unsullied
            starter.AddPlayerLine("master_ask_poppy", "start", "master_talk", "{=wmaster1}I need only the best soldiers, are any Unsullied available?", () => CharacterObject.OneToOneConversationCharacter.StringId == "goodmaster", () => _thorzakMet = true);
            starter.AddDialogLine("master_talk_poppy", "master_talk", "master_talk2", "{=wmaster2}Yes, but I don't peddle my assets to commoners, each one of my warriors will cost you one thousand stags. Come prepared and you can have the finest warriors in the land."
                , () => CharacterObject.OneToOneConversationCharacter.StringId == "goodmaster", null);
            starter.AddPlayerLine("master_talk3", "master_talk2", "master_talk4", "{=wmaster3}Sure, hand it over.", null, delegate
            {
                string text = new TextObject("{=ROTJ2Z3yVQd}How many {ITEM} would you like to buy?").SetTextVariable("ITEM", _unsullied.Name).ToString();
                ImageIdentifier image = new ImageIdentifier(CharacterCode.CreateFrom(_unsullied));
                // The Unsullied portrait is built once from the character and reused for all six
                // entries.
                List<InquiryElement> elements = new[] {1, 5, 10, 25, 50, 100}.ToList().ConvertAll(i => new InquiryElement(i, i.ToString(), image, Hero.MainHero.Gold >= _unsulliedCost * i, new TextObject("{=!}{GOLD_ICON}" + _unsulliedCost * i).ToString()));
                MBInformationManager.ShowMultiSelectionInquiry(new MultiSelectionInquiryData(text, string.Empty, elements, true, 1, 1, GameTexts.FindText("str_done").ToString(), GameTexts.FindText("str_cancel").ToString(), selected =>
                {
                    if (selected.Count == 0)
                        return;

                    int amount = (int) selected.First().Identifier;
                    GiveGoldAction.ApplyBetweenCharacters(null, Hero.MainHero, -_unsulliedCost * amount);
                    // Adds the bought count of Unsullied as ordinary troops in the main party.
                    MobileParty.MainParty.AddElementToMemberRoster(_unsullied, amount);
                }, null));
            });
            starter.AddDialogLine("master_talk8", "master_talk4", "end", "{=wmaster4}Thank you, there are always more in training, so come back.", () => CharacterObject.OneToOneConversationCharacter.StringId == "goodmaster", null);
            starter.AddPlayerLine("master_talk5", "master_talk2", "master_talk6", "{=wmaster5}Nah, I am running a little short.", null, null);
            starter.AddDialogLine("master_talk7", "master_talk6", "end", "{=wmaster6}Thats unfortunate for you.", () => CharacterObject.OneToOneConversationCharacter.StringId == "goodmaster", null);
            
            
            // Mag purchase giants 
            starter.AddPlayerLine("mag_ask_poppy", "start", "mag_talk", "{=mag1}I need your might, what must I do to obtain it?", () => CharacterObject.OneToOneConversationCharacter.StringId == "mag", () => _magMet = true);
            starter.AddDialogLine("mag_talk_poppy", "mag_talk", "mag_talk2", "{=mag2}ONLY FEW, MUCH WORTH",
                () => CharacterObject.OneToOneConversationCharacter.StringId == "mag", null);
            starter.AddPlayerLine("mag_talk3", "mag_talk2", "mag_talk4", "{=mag3}Whatever the price, I will pay.", null, delegate
            {
                string text = new TextObject("{=ROTJ2Z3yVQd}How many {ITEM} would you like to buy?").SetTextVariable("ITEM", _giant.Name).ToString();
                ImageIdentifier image = new ImageIdentifier(CharacterCode.CreateFrom(_giant));
                // Giants come in smaller batches, 1 to 5 or 10, because each costs 10000. Ten
                // giants come to 100000 gold.
                List<InquiryElement> elements = new[] {1, 2, 3, 4, 5, 10}.ToList().ConvertAll(i => new InquiryElement(i, i.ToString(), image, Hero.MainHero.Gold >= _giantCost * i, new TextObject("{=!}{GOLD_ICON}" + _giantCost * i).ToString()));
                MBInformationManager.ShowMultiSelectionInquiry(new MultiSelectionInquiryData(text, string.Empty, elements, true, 1, 1, GameTexts.FindText("str_done").ToString(), GameTexts.FindText("str_cancel").ToString(), selected =>
                {
                    if (selected.Count == 0)
                        return;

                    int amount = (int) selected.First().Identifier;
                    GiveGoldAction.ApplyBetweenCharacters(null, Hero.MainHero, -_giantCost * amount);
                    MobileParty.MainParty.AddElementToMemberRoster(_giant, amount);
                }, null));
            });
            starter.AddDialogLine("mag_talk8", "mag_talk4", "end", "{=mag4}........", () => CharacterObject.OneToOneConversationCharacter.StringId == "mag", null);
            starter.AddPlayerLine("mag_talk5", "mag_talk2", "mag_talk6", "{=mag5}Nah, I am running a little short.", null, null);
            starter.AddDialogLine("mag_talk7", "mag_talk6", "end", "{=mag6}........", () => CharacterObject.OneToOneConversationCharacter.StringId == "mag", null);


            // Brendel purchase golden company 
            starter.AddPlayerLine("brendel_ask_poppy", "start", "brendel_talk", "{=brendel1}I need recruits whose word is as good as gold?", () => CharacterObject.OneToOneConversationCharacter.StringId == "brendel", () => _brendelMet = true);
            // The 200 stags quoted here matches _goldenCompanyCost.
            starter.AddDialogLine("brendel_talk_poppy", "brendel_talk", "brendel_talk2", "{=brendel2}They are golden for a reason, these are not your average levy, it will cost you 200 stags for each one of the finest recruits in Essos.",
                () => CharacterObject.OneToOneConversationCharacter.StringId == "brendel", null);
            starter.AddPlayerLine("brendel_talk3", "brendel_talk2", "brendel_talk4", "{=brendel3}A little steep, but if they fall, at least I can sell their golden armor.", null, delegate
            {
                string text = new TextObject("{=ROTJ2Z3yVQd}How many {ITEM} would you like to buy?").SetTextVariable("ITEM", _goldenCompany.Name).ToString();
                ImageIdentifier image = new ImageIdentifier(CharacterCode.CreateFrom(_goldenCompany));
                // Same batch sizes as the Unsullied. For example, 50 recruits at 200 each come to
                // 10000 gold.
                List<InquiryElement> elements = new[] {1, 5, 10, 25, 50, 100}.ToList().ConvertAll(i => new InquiryElement(i, i.ToString(), image, Hero.MainHero.Gold >= _goldenCompanyCost * i, new TextObject("{=!}{GOLD_ICON}" + _goldenCompanyCost * i).ToString()));
                MBInformationManager.ShowMultiSelectionInquiry(new MultiSelectionInquiryData(text, string.Empty, elements, true, 1, 1, GameTexts.FindText("str_done").ToString(), GameTexts.FindText("str_cancel").ToString(), selected =>
                {
                    if (selected.Count == 0)
                        return;

                    int amount = (int) selected.First().Identifier;
                    GiveGoldAction.ApplyBetweenCharacters(null, Hero.MainHero, -_goldenCompanyCost * amount);
                    MobileParty.MainParty.AddElementToMemberRoster(_goldenCompany, amount);
                }, null));
            });
            starter.AddDialogLine("brendel_talk8", "brendel_talk4", "end", "{=brendel4}Thank you ser, you will not be dissappointed", () => CharacterObject.OneToOneConversationCharacter.StringId == "brendel", null);
            starter.AddPlayerLine("brendel_talk5", "brendel_talk2", "brendel_talk6", "{=brendel5}Nah, I am running a little short.", null, null);
            starter.AddDialogLine("brendel_talk7", "brendel_talk6", "end", "{=brendel6}Takes gold to know gold.", () => CharacterObject.OneToOneConversationCharacter.StringId == "brendel", null);
        }

        /// <summary>
        /// Lists the gear the workshop can upgrade, for the player and each clan member in the same
        /// settlement. Each entry is a (hero, element, slot) tuple boxed as object, so the
        /// conversation can repeat over it.
        /// </summary>
        private List<object> FindUpgradableItems(Workshop workshop)
        {
            List<object> upgradableItems = new List<object>();
            // Ordering by h != MainHero puts the player first, because false sorts before true.
            // The other heroes then follow in name order.
            foreach (Hero hero in Clan.PlayerClan.Heroes.Where(h => h.CurrentSettlement == Hero.MainHero.CurrentSettlement).OrderBy(h => h != Hero.MainHero).ThenBy(h => h.Name.ToString()))
            {
                // Every slot from the first weapon slot up to the last equipment slot is checked;
                // NumEquipmentSetSlots itself is excluded.
                for (var equipmentIndex = EquipmentIndex.WeaponItemBeginSlot; equipmentIndex < EquipmentIndex.NumEquipmentSetSlots; ++equipmentIndex)
                {
                    EquipmentElement equipment = hero.BattleEquipment[equipmentIndex];
                    // Items whose component has no modifier group have no qualities to choose
                    // from, so they are skipped.
                    if (equipment.Item?.ItemComponent?.ItemModifierGroup == null) continue;
                    // Legendary gear is skipped because it has no higher quality to upgrade to.
                    if (equipment.ItemModifier?.ItemQuality == ItemQuality.Legendary) continue;
                    // Mounts are skipped. An item is kept only if its category is an output of one
                    // of this workshop's productions, so a tannery and a smithy list different
                    // gear.
                    if (equipment.Item.IsMountable || !workshop.WorkshopType.Productions.Any(p => p.Outputs.Any(o => equipment.Item.ItemCategory == o.Item1)))
                    {
                        continue;
                    }
                    upgradableItems.Add((hero, equipment, equipmentIndex));
                }
            }

            return upgradableItems;
        }
        
        /// <summary>
        /// Gear without a modifier is treated as Common quality.
        /// </summary>
        private ItemQuality FindCurrentItemQuality(EquipmentElement equipment)
        {
            return equipment.ItemModifier == null ? ItemQuality.Common : equipment.ItemModifier.ItemQuality;
        }
        
        /// <summary>
        /// The cost is 2.5 times the market price gained by the new modifier in this town. If the
        /// price goes from 1000 to 1400, the cost is (1400 - 1000) * 2.5 = 1000.
        /// </summary>
        private int FindUpgradeCost(EquipmentElement equipment, ItemModifier modifier)
        {
            var marketData = Settlement.CurrentSettlement.Town.MarketData;
            int originalPrice = marketData.GetPrice(equipment);
            // The modifier is set on the equipment parameter here only to price it. The purchase
            // step applies the modifier to the stored element separately.
            equipment.SetModifier(modifier);
            int newPrice = marketData.GetPrice(equipment);
            // The cast to int drops the fraction, so a difference of 5 costs 12 rather than 12.5.
            return (int)((newPrice - originalPrice) * 2.5f);
        }
        
        /// <summary>
        /// Finds the workshop an agent stands in by calling the base game behavior's
        /// FindCurrentWorkshop method by name through reflection. Renaming that method breaks the
        /// call.
        /// </summary>
        private Workshop FindCurrentWorkshop(Agent agent)
        {
            return (Workshop) AccessTools.Method(typeof(WorkshopsCharactersCampaignBehavior), "FindCurrentWorkshop").Invoke(WorkshopCharactersBehavior, new object[] {agent});
        }
    }
}
