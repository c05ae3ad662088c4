/*
 * Builds the menus, dialog lines and pop-up pickers a player uses while enlisted in a lord's
 * party, and all of them read and write the shared state on SubModule.EnlistmentBehavior. At
 * session launch it registers two wait menus, a companion submenu and their options, and a paid
 * dialog line that unlocks the "giant" character. Each menu tick hands control to any generic
 * encounter menu the game asks for, leaves when enlistment ends, and swaps between the field and
 * settlement wait menus as the lord's party moves. Option conditions show current state and gate
 * choices by enlistment, relation, cooldown and level. Consequences open chained multi-selection
 * inquiries that stop campaign time and put back the saved mode on confirm or cancel, then write
 * gear, overrides, party role or kingdom membership back to the behavior.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using Helpers;
using ROT.Misc;
using SandBox.View.Map;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.LogEntries;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using static TaleWorlds.Core.SkillEffect;
using TaleWorlds.CampaignSystem.ViewModelCollection;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ModuleManager;

namespace ROT.CampaignBehaviors;

/// <summary>
/// Campaign behavior whose SyncData stores nothing, so anything that must survive a save lives on
/// SubModule.EnlistmentBehavior; the per-clan equipment cache declared further down is held only in
/// memory.
/// </summary>
internal class ROTEnlistmentMenuBehavior : CampaignBehaviorBase
{
    public override void RegisterEvents()
    {
        // Both listeners are added as non-serialized, so they are not saved with the campaign and
        // are attached again each time RegisterEvents runs.
        CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);
        CampaignEvents.SettlementEntered.AddNonSerializedListener(this, OnSettlementEntered);
    }

    /// <summary>
    /// Pulls the player into a town automatically when their lord's party enters it and Pause in
    /// Towns is on; settlement entries by any other party, and entries into castles or villages,
    /// are ignored.
    /// </summary>
    private void OnSettlementEntered(MobileParty party, Settlement settlement, Hero hero)
    {
        // Only the party the player is enlisted in matters here; the event fires for every party
        // that enters any settlement.
        if (SubModule.EnlistmentBehavior.IsEnlisted == false || SubModule.EnlistmentBehavior.EnlistedParty != party)
        {
            return;
        }

        if (SubModule.EnlistmentBehavior.WaitInTowns && settlement.IsTown)
        {
            // A town threatened within the last hour is skipped, for example one whose
            // LastThreatTime was half an hour ago, so the player is not dropped into a settlement
            // that was just under threat.
            if (settlement.LastThreatTime.ElapsedHoursUntilNow <= 1)
            {
                return;
            }

            // Three separate siege checks are made, on the settlement, on its siege event and on
            // its party's siege event, and all three must be clear before the player is moved
            // inside.
            if (settlement.IsUnderSiege == false && settlement.SiegeEvent == null && settlement.Party?.SiegeEvent == null)
            {
                // Called with no menu arguments; the consequence declares its parameter optional
                // and never reads it, which is what lets this event handler reuse it.
                EnlistmentWaitMenuEnterSettlementConsequence();
            }
        }

        return;
    }

    /// <summary>
    /// Menus and the two dialog lines are registered here rather than in RegisterEvents because
    /// they need the CampaignGameStarter that only the session-launched event supplies.
    /// </summary>
    private void OnSessionLaunched(CampaignGameStarter starter)
    {
        AddMenus(starter);

        // Player line offered in the mag_talk2 state while enlisted and only until the "giant"
        // character is in UnlockedCharacters; choosing it leads to the mags_ultimate_secret state
        // answered by the dialog line below, and the last delegate greys it out with a reason.
        starter.AddPlayerLine("mag_secret_ask",
                              "mag_talk2",
                              "mags_ultimate_secret",
                              "{=ROT77mEA1wZ}Mag, tell me your secret. (Cost: {GOLD_ICON}10,000)",
                              () => SubModule.EnlistmentBehavior.IsEnlisted && !SubModule.EnlistmentBehavior.UnlockedCharacters.Contains(CharacterObject.Find("giant")),
                              delegate
                              {
                                  // The unlock is recorded first and the gold taken second;
                                  // passing null as the recipient means the 10,000 leaves the
                                  // player without being paid to any hero.
                                  SubModule.EnlistmentBehavior.UnlockedCharacters.Add(CharacterObject.Find("giant"));
                                  GiveGoldAction.ApplyBetweenCharacters(Hero.MainHero, null, 10000, false);
                              },
                              100,
                              delegate(out TextObject explanation)
                              {
                                  // Gold is checked before level, so a level-15 player holding
                                  // 5,000 gold sees only the money message; both checks must pass
                                  // for the line to be clickable.
                                  explanation = TextObject.Empty;
                                  if (Hero.MainHero.Gold < 10000)
                                  {
                                      explanation = new TextObject("{=ROTBleOdHVb}You don't have enough money");
                                      return false;
                                  }

                                  if (Hero.MainHero.Level < 20)
                                  {
                                      explanation = new TextObject("{=ROTOD1jLwE0}You must be level 20 to know Mag's secret");
                                      return false;
                                  }

                                  return true;
                              });

        // Reply line whose condition always holds; it returns the conversation to mag_talk2 so the
        // other mag_talk2 lines are offered again.
        starter.AddDialogLine("mags_ultimate_secret", "mags_ultimate_secret", "mag_talk2",
                              "{=!}SMAAAAAAAAAAAASSHH!!![ib:aggressive]",
                              () => true,
                              null);
    }

    //_____________________________________BEGIN Menus_____________________________________

    private void AddMenus(CampaignGameStarter starter)
    {
        // Shared body text for the wait menus; LEADER and OBJECTIVE are placeholders filled on
        // every tick by EnlistmentWaitMenuTick.
        string menuText = "{=ROTjC8VMtll}You are enlisted in {LEADER}'s party." + Environment.NewLine;
        menuText += "Currently {OBJECTIVE}";

        #region Main Enlistment Menu

        // The field and settlement wait menus share text, init and tick and differ only in the
        // options attached to them; the tick switches between them as the lord's party enters and
        // leaves settlements.
        starter.AddWaitGameMenu("enlistment_wait", menuText, EnlistmentWaitMenuInit, args => true, null, EnlistmentWaitMenuTick, GameMenu.MenuAndOptionType.WaitMenuHideProgressAndHoursOption);
        starter.AddWaitGameMenu("enlistment_wait_at_settlement", menuText, EnlistmentWaitMenuInit, args => true, null, EnlistmentWaitMenuTick, GameMenu.MenuAndOptionType.WaitMenuHideProgressAndHoursOption);

        #endregion

        #region Companion Enlistment Menu

        // Same wording as the main menus built by interpolation; the doubled braces come out as
        // single braces, so the {=...}, {LEADER} and {OBJECTIVE} tokens survive for the text
        // system.
        var companionMenuWaitText = $"{{=ROTjC8VMtll}}You are enlisted in {{LEADER}}'s party.{Environment.NewLine}" + "Currently {OBJECTIVE}";
        starter.AddWaitGameMenu("enlistment_companion_equipment", companionMenuWaitText, EnlistmentWaitMenuInit, args => true, null, EnlistmentWaitMenuTick, GameMenu.MenuAndOptionType.WaitMenuHideProgressAndHoursOption);

        #endregion

        #region Common

        // enlistment_wait
        starter.AddGameMenuOption("enlistment_wait", "promote_to_vassal", "{=ROT0VRCmIiz}Vassal Promotion", EnlistmentPromoteToVassalCondition, EnlistmentPromoteToVassalConsequence);
        // From here options are mostly registered in pairs on both wait menus with the same
        // condition and consequence; Vassal Promotion above exists only on the field menu and
        // Enter Settlement below only on the settlement menu.
        starter.AddGameMenuOption("enlistment_wait", "speak_with_leader", "{=ROTbxNPEFwM}Speak with {LEADERNOLINK}", EnlistmentSpeakWithLeaderCondition, EnlistmentSpeakWithLeaderConsequence);
        starter.AddGameMenuOption("enlistment_wait_at_settlement", "speak_with_leader", "{=ROTbxNPEFwM}Speak with {LEADERNOLINK}", EnlistmentSpeakWithLeaderCondition, EnlistmentSpeakWithLeaderConsequence);
        starter.AddGameMenuOption("enlistment_wait", "visit_quartermaster", "{=ROTxhPu8eoy}Purchase Equipment", EnlistmentVisitQuartermasterCondition, EnlistmentVisitQuartermasterConsequence);
        starter.AddGameMenuOption("enlistment_wait_at_settlement", "visit_quartermaster", "{=ROTxhPu8eoy}Purchase Equipment", EnlistmentVisitQuartermasterCondition, EnlistmentVisitQuartermasterConsequence);
        starter.AddGameMenuOption("enlistment_wait", "choose_equipment", "{=ROTEJJX3sGq}Equipment: {CURRENTTROOP}", EnlistmentChooseEquipmentCondition,EnlistmentChooseEquipmentConsequence);
        starter.AddGameMenuOption("enlistment_wait_at_settlement", "choose_equipment", "{=ROTEJJX3sGq}Equipment: {CURRENTTROOP}", EnlistmentChooseEquipmentCondition, EnlistmentChooseEquipmentConsequence);
        starter.AddGameMenuOption("enlistment_wait", "companion_equipment_submenu", "{=ROTGuy82wN3}Companion Equipment", EnlistmentCompanionEquipmentSubmenuCondition, EnlistmentCompanionEquipmentSubmenuConsequence);
        starter.AddGameMenuOption("enlistment_wait_at_settlement", "companion_equipment_submenu", "{=ROTGuy82wN3}Companion Equipment", EnlistmentCompanionEquipmentSubmenuCondition, EnlistmentCompanionEquipmentSubmenuConsequence);
        starter.AddGameMenuOption("enlistment_wait", "choose_role", "{=ROTSunOuXn4}Party Role: {PARTYROLE}", EnlistmentChooseRoleCondition, EnlistmentChooseRoleConsequence);
        starter.AddGameMenuOption("enlistment_wait_at_settlement", "choose_role", "{=ROTSunOuXn4}Party Role: {PARTYROLE}", EnlistmentChooseRoleCondition, EnlistmentChooseRoleConsequence);
        starter.AddGameMenuOption("enlistment_wait", "command_formation", "{=ROTBj9Gd1pH}Command Formation: {COMMANDFORMATION}", EnlistmentCommandFormationCondition, EnlistmentCommandFormationConsequence);
        starter.AddGameMenuOption("enlistment_wait_at_settlement", "command_formation", "{=ROTBj9Gd1pH}Command Formation: {COMMANDFORMATION}", EnlistmentCommandFormationCondition, EnlistmentCommandFormationConsequence);
        starter.AddGameMenuOption("enlistment_wait", "wait_in_towns", "{=ROT5Y4ZjEms}Pause in Towns: {WAITINTOWNS}", EnlistmentWaitInTownsCondition, EnlistmentWaitInTownsConsequence);
        starter.AddGameMenuOption("enlistment_wait_at_settlement", "wait_in_towns", "{=ROT5Y4ZjEms}Pause in Towns: {WAITINTOWNS}", EnlistmentWaitInTownsCondition, EnlistmentWaitInTownsConsequence);

        // enlistment_wait_at_settlement
        starter.AddGameMenuOption("enlistment_wait_at_settlement", "enter_settlement", "{=!}{ENTER_SETTLEMENT}", EnlistmentWaitMenuEnterSettlementCondition, EnlistmentWaitMenuEnterSettlementConsequence);

        // enlistment_companion_equipment
        starter.AddGameMenuOption("enlistment_companion_equipment", "choose_companion_equipment", "{=!}{EQUIPMENT}", EnlistmentCompanionMenuCondition, EnlistmentCompanionMenuConsequence, true);
        // Back option for the companion submenu; it always shows with the Leave icon and returns
        // to enlistment_wait, after which the tick moves to the settlement menu if the lord's
        // party is in a settlement.
        starter.AddGameMenuOption("enlistment_companion_equipment", "back", GameTexts.FindText("str_back").ToString(), args =>
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Leave;
            return true;
        },
                                  args =>
                                  {
                                      GameMenu.ActivateGameMenu("enlistment_wait");
                                  });

        #endregion
    }

    //_____________________________________BEGIN Init_____________________________________

    private void EnlistmentWaitMenuTick(MenuCallbackArgs args, CampaignTime dt)
    {
        // The encounter model's generic state menu wins over every enlistment menu: any result
        // other than null or castle_outside is activated at once and the rest of this tick is
        // skipped.
        var currentMenu = Campaign.Current.Models.EncounterGameMenuModel.GetGenericStateMenu();

        if (currentMenu != null && currentMenu != "castle_outside")
        {
            GameMenu.ActivateGameMenu(currentMenu);
            return;
        }

        // Once enlistment has ended, the menu closes back to the previous one instead of redrawing
        // leader text.
        if (SubModule.EnlistmentBehavior.IsEnlisted == false)
        {
            GameMenu.ExitToLast();
            return;
        }

        // The companion submenu is left alone so the player can stay in it; only the two main wait
        // menus are swapped to follow the party's location.
        if (args.MenuContext.GameMenu.StringId != "enlistment_companion_equipment")
        {
            // Being inside any settlement selects the settlement variant, which is the only one
            // carrying the Enter Settlement option; leaving selects the field variant.
            if (args.MenuContext.GameMenu.StringId != "enlistment_wait_at_settlement" && SubModule.EnlistmentBehavior.EnlistedParty?.CurrentSettlement != null)
            {
                GameMenu.SwitchToMenu("enlistment_wait_at_settlement");
            }

            if (args.MenuContext.GameMenu.StringId != "enlistment_wait" && SubModule.EnlistmentBehavior.EnlistedParty?.CurrentSettlement == null)
            {
                GameMenu.SwitchToMenu("enlistment_wait");
            }
        }

        // Text variables are refreshed on every tick so the leader link and the objective follow
        // the party as its behavior changes.
        MBTextManager.SetTextVariable("LEADER", SubModule.EnlistmentBehavior.EnlistedHero.EncyclopediaLinkWithName);

        // While the lord's party is in an army, the objective describes what the army leader's
        // party is doing rather than the lord's own party.
        if (SubModule.EnlistmentBehavior.EnlistedParty.Army != null)
        {
            MBTextManager.SetTextVariable("OBJECTIVE", CampaignUIHelper.GetMobilePartyBehaviorText(SubModule.EnlistmentBehavior.EnlistedParty.Army.LeaderParty));
        }
        else
        {
            MBTextManager.SetTextVariable("OBJECTIVE", CampaignUIHelper.GetMobilePartyBehaviorText(SubModule.EnlistmentBehavior.EnlistedParty));
        }

        // Adds the issue and quest indicators tied to the enlisted lord to this menu.
        MenuHelper.SetIssueAndQuestDataForHero(args, SubModule.EnlistmentBehavior.EnlistedHero);
    }

    /// <summary>
    /// Chooses the menu background from the lord's culture id; the attribute ties it to
    /// enlistment_wait, and AddMenus also passes it as the init handler of the settlement and
    /// companion menus. The checks run in sequence without else, so a culture in none of them keeps
    /// bg_enlistment.
    /// </summary>
    [GameMenuInitializationHandler("enlistment_wait")]
    private static void EnlistmentWaitMenuInit(MenuCallbackArgs args)
    {
        args.MenuContext.SetBackgroundMeshName("bg_enlistment");

        // Without a lord or a culture the default background stays and the companion repeat list
        // below is not set up.
        if (SubModule.EnlistmentBehavior.EnlistedHero?.Culture == null)
        {
            return;
        }

        if (SubModule.EnlistmentBehavior.EnlistedHero.Culture.StringId == "battania")
        {
            args.MenuContext.SetBackgroundMeshName("bg_enlistment2");
        }

        if (SubModule.EnlistmentBehavior.EnlistedHero.Culture.StringId == "crownlands")
        {
            args.MenuContext.SetBackgroundMeshName("bg_enlistment3");
        }

        if (SubModule.EnlistmentBehavior.EnlistedHero.Culture.StringId == "nightswatch")
        {
            args.MenuContext.SetBackgroundMeshName("bg_enlistment4");
        }

        if (SubModule.EnlistmentBehavior.EnlistedHero.Culture.StringId == "aserai")
        {
            args.MenuContext.SetBackgroundMeshName("bg_enlistment5");
        }

        if (SubModule.EnlistmentBehavior.EnlistedHero.Culture.StringId == "vale")
        {
            args.MenuContext.SetBackgroundMeshName("bg_enlistment6");
        }

        if (SubModule.EnlistmentBehavior.EnlistedHero.Culture.StringId == "whitewalker")
        {
            args.MenuContext.SetBackgroundMeshName("enlistment_wights");
        }

        // All culture ids in this array share one background; Contains on the inline array is a
        // plain linear membership test.
        if (new[]
        {
            "pentoshi",
            "empire",
            "lorathi",
            "norvos",
            "sarnor",
            "yiti",
            "summer",
            "khuzait",
            "ghiscari",
            "volantine",
            "myrish",
            "lyseni",
            "tyroshi",
            "qohorik",
        }.Contains(SubModule.EnlistmentBehavior.EnlistedHero.Culture.StringId))
        {
            args.MenuContext.SetBackgroundMeshName("bg_enlistment7");
        }

        // A second group of culture ids sharing another background; since the checks do not
        // exclude each other, the last matching check decides the mesh.
        if (new[]
        {
            "river",
            "vlandia",
            "sturgia",
            "dragonstone",
            "stormlands",
            "reach",
        }.Contains(SubModule.EnlistmentBehavior.EnlistedHero.Culture.StringId))
        {
            args.MenuContext.SetBackgroundMeshName("bg_enlistment9");
        }

        // Two culture ids map to the same background through separate checks.
        if (SubModule.EnlistmentBehavior.EnlistedHero.Culture.StringId == "freefolk")
        {
            args.MenuContext.SetBackgroundMeshName("bg_enlistment8");
        }
        if (SubModule.EnlistmentBehavior.EnlistedHero.Culture.StringId == "skagosi")
        {
            args.MenuContext.SetBackgroundMeshName("bg_enlistment8");
        }
        // In the companion submenu the option registered as repeatable is shown once per object in
        // this list: each clan hero in the main party other than the player, so a party with three
        // companions shows three choose_companion_equipment entries.
        if (args.MenuContext.GameMenu.StringId == "enlistment_companion_equipment")
        {
            args.MenuContext.SetRepeatObjectList(Clan.PlayerClan.Heroes.Where(h => h.PartyBelongedTo == MobileParty.MainParty && h != Hero.MainHero));
        }
    }

    //_____________________________________BEGIN Conditions Enlistment_____________________________________

    private bool EnlistmentWaitMenuEnterSettlementCondition(MenuCallbackArgs args)
    {
        // Condition for the settlement menu's enter option; hidden when not enlisted.
        if (SubModule.EnlistmentBehavior.IsEnlisted == false)
        {
            return false;
        }

        args.optionLeaveType = GameMenuOption.LeaveType.Submenu;

        // Hidden while the lord's party is in a map event or besieging a settlement, even though
        // it is still attached to one.
        if (SubModule.EnlistmentBehavior.EnlistedParty.MapEvent != null ||
            SubModule.EnlistmentBehavior.EnlistedParty.BesiegedSettlement != null)
        {
            return false;
        }

        Settlement s = SubModule.EnlistmentBehavior.EnlistedParty.CurrentSettlement;

        // Outside any settlement there is nothing to enter, so the option is hidden.
        if (s == null)
        {
            return false;
        }

        {
            // The label is built per call with the current settlement's name, for example "Enter"
            // followed by the town the lord's party is in.
            MBTextManager.SetTextVariable("ENTER_SETTLEMENT", $"{{=ROT1YVFRHLH}}Enter {s.Name}");
            return true;
        }
    }

    /// <summary>
    /// Moves the player into the settlement the lord's party occupies and opens the matching
    /// settlement menu; args defaults to null and is unused, so both the menu option and
    /// OnSettlementEntered can call it.
    /// </summary>
    private void EnlistmentWaitMenuEnterSettlementConsequence(MenuCallbackArgs args = null)
    {
        // The player's party is placed in the lord's settlement directly instead of travelling
        // there.
        MobileParty.MainParty.CurrentSettlement = SubModule.EnlistmentBehavior.EnlistedParty.CurrentSettlement;

        // A settlement encounter is started and entered only when the player is not already inside
        // one, so repeated calls do not open a second encounter.
        if (PlayerEncounter.InsideSettlement == false && MobileParty.MainParty.CurrentSettlement != null)
        {
            EncounterManager.StartSettlementEncounter(MobileParty.MainParty, MobileParty.MainParty.CurrentSettlement);
            PlayerEncounter.EnterSettlement();
        }

        // Towns open the town menu, castles the castle menu, and every other settlement falls
        // through to the village menu.
        if (MobileParty.MainParty.CurrentSettlement.IsTown)
        {
            GameMenu.ActivateGameMenu("town");
        }
        else if (MobileParty.MainParty.CurrentSettlement.IsCastle)
        {
            GameMenu.ActivateGameMenu("castle");
        }
        else
        {
            GameMenu.ActivateGameMenu("village");
        }
    }

    /// <summary>
    /// Speak option shown on both wait menus; hidden when not enlisted or when the lord's clan
    /// satisfies IsWhiteWalker.
    /// </summary>
    private bool EnlistmentSpeakWithLeaderCondition(MenuCallbackArgs args)
    {
        if (SubModule.EnlistmentBehavior.IsEnlisted == false)
        {
            return false;
        }

        if (SubModule.EnlistmentBehavior.EnlistedHero.Clan.IsWhiteWalker())
        {
            return false;
        }

        // LEADERNOLINK carries the plain name, while LEADER in the body text carries the
        // encyclopedia link.
        MBTextManager.SetTextVariable("LEADERNOLINK", SubModule.EnlistmentBehavior.EnlistedHero.Name);
        // The Conversation icon marks this option as opening a dialog.
        args.optionLeaveType = GameMenuOption.LeaveType.Conversation;
        return true;
    }

    private void EnlistmentSpeakWithLeaderConsequence(MenuCallbackArgs args)
    {
        // The conversation is run under the PrisonerRecruitment context, set before it is opened.
        Campaign.Current.CurrentConversationContext = ConversationContext.PrisonerRecruitment;
        ConversationCharacterData playerCharacterData = new ConversationCharacterData(CharacterObject.PlayerCharacter, MobileParty.MainParty.Party, true, true, false, false, false, true);
        // The lord is addressed as a member of his own party rather than of the player's.
        ConversationCharacterData leaderCharacterData = new ConversationCharacterData(SubModule.EnlistmentBehavior.EnlistedHero.CharacterObject, SubModule.EnlistmentBehavior.EnlistedParty.Party);
        // Opens the dialog on the campaign map, without a scene, between the player and the lord.
        CampaignMapConversation.OpenConversation(playerCharacterData, leaderCharacterData);
    }

    /// <summary>
    /// Shows Vassal Promotion only when all checks pass in order: enlisted, vassalage not yet
    /// completed, a current quest exists, the lord's clan is in a kingdom, the player's clan is in
    /// none, and the quest's enemy, lord and nemesis kill counters are each complete.
    /// </summary>
    private bool EnlistmentPromoteToVassalCondition(MenuCallbackArgs args)
    {
        if (SubModule.EnlistmentBehavior.IsEnlisted == false) return false;
        if (SubModule.EnlistmentBehavior.HasCompletedVassalageQuest) return false;
        // The pattern form both tests that the quest is non-null and binds it to q for the counter
        // checks below.
        if (SubModule.EnlistmentBehavior.Quest is not { } q) return false;
        if (SubModule.EnlistmentBehavior.EnlistedHero.Clan?.Kingdom is not { } lk) return false;
        if (Clan.PlayerClan.Kingdom != null) return false;
        if (!q.EnemyKills.HasBeenCompleted()) return false;
        if (!q.LordKills.HasBeenCompleted()) return false;
        if (!q.NemesisKills.HasBeenCompleted()) return false;
        // Leaderboard is used only as the icon shown beside the option.
        args.optionLeaveType = GameMenuOption.LeaveType.Leaderboard;
        return true;
    }

    /// <summary>
    /// Asks for confirmation, then on yes turns the enlistment into vassalage: completes the quest,
    /// cancels the rest, unenlists, joins the kingdom, reveals its leader, refills the party and
    /// gifts a castle when one exists; "No" does nothing.
    /// </summary>
    private void EnlistmentPromoteToVassalConsequence(MenuCallbackArgs args)
    {
        Kingdom kingdom = SubModule.EnlistmentBehavior.EnlistedHero.Clan.Kingdom;
        InformationManager.ShowInquiry(new InquiryData(new TextObject("{=ROT4J9dlQC5}Become a vassal of {KINGDOM}?").SetTextVariable("KINGDOM", kingdom.Name).ToString(),
                                                       new TextObject("{=ROTUu4Hs1gU}Are you sure you want to become a vassal of {KINGDOM}? If you accept, you will reform your own party with a complement of troops and will be granted a castle, if available. You will no longer be able to complete any more enlistment vassalage quests.")
                                                          .SetTextVariable("KINGDOM", kingdom.Name).ToString(),
                                                       true,
                                                       true,
                                                       GameTexts.FindText("str_yes").ToString(),
                                                       GameTexts.FindText("str_no").ToString(),
                                                       delegate
                                                       {
                                                           // The player's own vassalage quest is completed with
                                                           // success before the other vassalage quests are
                                                           // cancelled and before unenlisting.
                                                           SubModule.EnlistmentBehavior.Quest.CompleteQuestWithSuccess();

                                                           // Cancel any other sister vassalage quests
                                                           foreach (QuestBase q in Campaign.Current.QuestManager.Quests
                                                                                           .Where(q => q is EnlistmentVassalageQuest l && l != SubModule.EnlistmentBehavior.Quest).Reverse())
                                                           {
                                                               // Reverse buffers every matching quest before
                                                               // yielding the first, so QuestManager.Quests is not
                                                               // being enumerated while these quests are cancelled
                                                               // one by one.
                                                               q.CompleteQuestWithCancel(new TextObject("{=ROTfvDbuiRR}Now that you have joined {KINGDOM}, you can no longer complete this quest.")
                                                                                            .SetTextVariable("KINGDOM", kingdom.Name));
                                                           }

                                                           // UnEnlist runs before the kingdom change, and
                                                           // HasCompletedVassalageQuest is set after it, which
                                                           // keeps the promotion option hidden from then on.
                                                           SubModule.EnlistmentBehavior.UnEnlist();
                                                           SubModule.EnlistmentBehavior.HasCompletedVassalageQuest = true;
                                                           // Joins the player's whole clan, not only the hero,
                                                           // to the lord's kingdom.
                                                           ChangeKingdomAction.ApplyByJoinToKingdom(Hero.MainHero.Clan, kingdom, true);
                                                           kingdom.Leader.IsKnownToPlayer = true;

                                                           // Refilling party with troops
                                                           foreach (PartyTemplateStack t in kingdom.Culture.DefaultPartyTemplate.Stacks)
                                                           {
                                                               // Each stack of the kingdom culture's default party
                                                               // template adds a random count of its troop drawn by
                                                               // MBRandom.RandomInt from that stack's minimum and
                                                               // maximum.
                                                               MobileParty.MainParty.MemberRoster.AddToCounts(t.Character, MBRandom.RandomInt(t.MinValue, t.MaxValue));
                                                           }

                                                           // Prefer castles whose owners hold at least 2 fortifications, lowest prosperity first
                                                           IEnumerable<Settlement> potentialSettlements = kingdom.Settlements.Where(s => s.IsCastle).Where(s => s.OwnerClan.Settlements.Where(c => c.IsFortification).Count() >= 2);

                                                           // Fallback when no castle owner holds two or more
                                                           // fortifications: every castle in the kingdom
                                                           // becomes a candidate. A kingdom whose castle owners
                                                           // each hold one fortification ends up here.
                                                           if (potentialSettlements.Count() == 0)
                                                           {
                                                               potentialSettlements = kingdom.Settlements.Where(s => s.IsCastle);
                                                           }

                                                           // The least prosperous candidate is chosen; with no
                                                           // castles in the kingdom FirstOrDefault yields null
                                                           // and no settlement is gifted.
                                                           Settlement chosenSettlement = potentialSettlements.OrderBy(s => s.Town.Prosperity).FirstOrDefault();
                                                           if (chosenSettlement != null)
                                                           {
                                                               // Ownership passes to the player as a gift, with no
                                                               // siege or purchase.
                                                               ChangeOwnerOfSettlementAction.ApplyByGift(chosenSettlement, Hero.MainHero);
                                                           }
                                                       },
                                                       delegate { }));
    }

    /// <summary>
    /// Purchase Equipment is offered whenever enlisted, with the Warehouse icon.
    /// </summary>
    private bool EnlistmentVisitQuartermasterCondition(MenuCallbackArgs args)
    {
        if (SubModule.EnlistmentBehavior.IsEnlisted == false)
        {
            return false;
        }

        args.optionLeaveType = GameMenuOption.LeaveType.Warehouse;
        return true;
    }

    // visit_quartermaster
    private void EnlistmentVisitQuartermasterConsequence(MenuCallbackArgs args)
    {
        // Two chained pickers: first a troop from the lord's clan, then pieces of that troop's
        // first battle equipment; each piece costs the troop's tier times 200, paid to the lord.
        var title = new TextObject("{=ROTxhPu8eoy}Purchase Equipment").ToString();

        // Pause game time
        var currentMode = Campaign.Current.TimeControlMode;

        // The mode saved above is put back by the confirm callbacks and by both cancel callbacks
        // of the inquiries below.
        Campaign.Current.TimeControlMode = CampaignTimeControlMode.Stop;

        // Troop rows are labelled with a " Gear" suffix and enabled only when UnlockLevel is at or
        // below the player's level; the hint shows the unlock level clamped to at least 1, so an
        // offset that pushes it to 0 or below still reads "level 1".
        List<InquiryElement> inquiryElements = GetAvailableEquipment(SubModule.EnlistmentBehavior.EnlistedHero).ToList()
            .ConvertAll(t => new InquiryElement(t, t.Name + " Gear", new ImageIdentifier(CampaignUIHelper.GetCharacterCode(t)), UnlockLevel(t) <= Hero.MainHero.Level,
                                                new TextObject("{=ROTjbcLXkye} Unlocked at level {LEVEL}").SetTextVariable("LEVEL", Math.Max(UnlockLevel(t), 1)).ToString()));

        MBInformationManager.ShowMultiSelectionInquiry(new MultiSelectionInquiryData(title,
                                                                                     string.Empty,
                                                                                     inquiryElements,
                                                                                     true,
                                                                                     1,
                                                                                     1,
                                                                                     GameTexts.FindText("str_done").ToString(),
                                                                                     GameTexts.FindText("str_cancel").ToString(),
                                                                                     result =>
                                                                                     {
                                                                                         // Exactly one troop can be chosen, since minimum and
                                                                                         // maximum selection are both 1.
                                                                                         CharacterObject gear = (CharacterObject)result.First().Identifier;
                                                                                         List<InquiryElement> inquiryGear = new();

                                                                                         // The diplomacy model decides which two heroes'
                                                                                         // relation stands for the player and the lord;
                                                                                         // relationHero2 is the name shown in the reputation
                                                                                         // hint.
                                                                                         Campaign.Current.Models.DiplomacyModel.GetHeroesForEffectiveRelation(Hero.MainHero, SubModule.EnlistmentBehavior.EnlistedHero, out Hero relationHero1,
                                                                                                 out Hero relationHero2);

                                                                                         var heroRelation = CharacterRelationManager.GetHeroRelation(relationHero1, relationHero2);

                                                                                         // Walks the first twelve slots of the troop's first
                                                                                         // battle equipment and skips empty ones, so a troop
                                                                                         // with six filled slots gives six rows.
                                                                                         for (var index = 0; index < 12; index++)
                                                                                         {
                                                                                             ItemObject item = gear.FirstBattleEquipment[index].Item;

                                                                                             if (item == null)
                                                                                             {
                                                                                                 continue;
                                                                                             }

                                                                                             // Every row shows the same per-piece price; a tier-3
                                                                                             // troop prices each piece at 600.
                                                                                             string hint = new TextObject("{=!}{GOLD_ICON}" + GetGearCost(gear)).ToString();
                                                                                             var affordable = true;

                                                                                             // With repurchases disabled, any item already in
                                                                                             // PurchasedGear is greyed out regardless of gold or
                                                                                             // relation.
                                                                                             if (ROTSettings.AllowMultipleRepurchasesofGear == false && SubModule.EnlistmentBehavior.PurchasedGear.Contains(item))
                                                                                             {
                                                                                                 affordable = false;
                                                                                                 hint += Environment.NewLine + "You have already purchased this equipment.";
                                                                                             }
                                                                                             else
                                                                                             {
                                                                                                 // A piece is enabled only when one piece is
                                                                                                 // affordable and relation reaches five times the
                                                                                                 // tier; a tier-4 troop needs 800 gold and relation
                                                                                                 // 20.
                                                                                                 affordable = GetGearCost(gear) <= Hero.MainHero.Gold && heroRelation >= gear.Tier * 5;

                                                                                                 // Only the relation shortfall is spelled out in the
                                                                                                 // hint; a gold shortfall only greys the row.
                                                                                                 if (heroRelation < gear.Tier * 5)
                                                                                                 {
                                                                                                     hint += Environment.NewLine + "Requires " + gear.Tier * 5 + " reputation with " + relationHero2.Name + ". You have " + heroRelation + ".";
                                                                                                 }
                                                                                             }

                                                                                             // The item itself is the row identifier, cast back
                                                                                             // to ItemObject when the purchase is applied.
                                                                                             inquiryGear.Add(new InquiryElement(item, item.Name.ToString(), new ImageIdentifier(item), affordable, hint));
                                                                                         }

                                                                                         MBInformationManager.ShowMultiSelectionInquiry(new MultiSelectionInquiryData(new TextObject("{=!}Select gear pieces").ToString(),
                                                                                                                                                                      string.Empty,
                                                                                                                                                                      inquiryGear,
                                                                                                                                                                      true,
                                                                                                                                                                      1,
                                                                                                                                                                      inquiryGear.Count,
                                                                                                                                                                      GameTexts.FindText("str_done").ToString(),
                                                                                                                                                                      GameTexts.FindText("str_cancel").ToString(),
                                                                                                                                                                      delegate(List<InquiryElement> o)
                                                                                                                                                                      {
                                                                                                                                                                          // The total is price times the number of selected
                                                                                                                                                                          // pieces, for example three tier-2 pieces at 400
                                                                                                                                                                          // each cost 1,200; rows were enabled against one
                                                                                                                                                                          // piece's price, so the total is checked again here.
                                                                                                                                                                          var cost = GetGearCost(gear) * o.Count;

                                                                                                                                                                          if (cost > Hero.MainHero.Gold)
                                                                                                                                                                          {
                                                                                                                                                                              InformationManager.DisplayMessage(new InformationMessage("You don't have enough money!", Colors.Red));
                                                                                                                                                                              // When the total exceeds the player's gold nothing
                                                                                                                                                                              // is bought or charged.
                                                                                                                                                                              return;
                                                                                                                                                                          }

                                                                                                                                                                          foreach (InquiryElement e in o)
                                                                                                                                                                          {
                                                                                                                                                                              var equipmentElement = new EquipmentElement((ItemObject)e.Identifier);
                                                                                                                                                                              // Each chosen piece adds one copy to the party
                                                                                                                                                                              // inventory and is recorded in PurchasedGear, which
                                                                                                                                                                              // the repurchase rule above reads next time.
                                                                                                                                                                              MobileParty.MainParty.ItemRoster.AddToCounts(equipmentElement, 1);
                                                                                                                                                                              SubModule.EnlistmentBehavior.PurchasedGear.Add(equipmentElement.Item);
                                                                                                                                                                              InformationManager.DisplayMessage(new InformationMessage("You received one " + equipmentElement.Item.Name));
                                                                                                                                                                          }

                                                                                                                                                                          // The whole sum goes to the enlisted lord rather
                                                                                                                                                                          // than disappearing.
                                                                                                                                                                          GiveGoldAction.ApplyBetweenCharacters(Hero.MainHero, SubModule.EnlistmentBehavior.EnlistedHero, cost);
                                                                                                                                                                          Campaign.Current.TimeControlMode = currentMode;
                                                                                                                                                                      },
                                                                                                                                                                      delegate { Campaign.Current.TimeControlMode = currentMode; }), false);
                                                                                     },
                                                                                     delegate { Campaign.Current.TimeControlMode = currentMode; }), false);
    }

    // choose_equipment
    private bool EnlistmentChooseEquipmentCondition(MenuCallbackArgs args)
    {
        // Equipment option for the player, showing the current loadout name and marking available
        // upgrades.
        if (SubModule.EnlistmentBehavior.IsEnlisted == false)
        {
            return false;
        }

        args.optionLeaveType = GameMenuOption.LeaveType.ManageHideoutTroops;

        // GetGear gives the troop whose equipment the hero currently uses; null is shown as
        // "None".
        CharacterObject loadout = SubModule.EnlistmentBehavior.GetGear(Hero.MainHero);

        // A trailing asterisk marks a hybrid loadout, meaning the hero has slot overrides that
        // keep some of their own gear.
        var mightHaveCustom = SubModule.EnlistmentBehavior.GearOverrides.ContainsKey(Hero.MainHero) ? "*" : "";

        MBTextManager.SetTextVariable("CURRENTTROOP", $"{loadout?.Name ?? new TextObject("{=koX9okuG}None")}{mightHaveCustom}");

        // Flags the option when some unlocked troop has a higher level than the current loadout;
        // with no loadout any unlocked troop counts, because the comparison falls back to level 0.
        // A level-11 loadout with an unlocked level-16 troop sets the flag.
        if (GetAvailableEquipment(Hero.MainHero).Any(c => UnlockLevel(c) <= Hero.MainHero.Level && c.Level > (loadout?.Level ?? 0)))
        {
            args.OptionQuestData = GameMenuOption.IssueQuestFlags.ActiveStoryQuest;
        }

        // The tooltip lists the hero's own items kept by a hybrid loadout and is empty otherwise.
        args.Tooltip = GetGearHint(Hero.MainHero);

        return true;
    }

    private void EnlistmentChooseEquipmentConsequence(MenuCallbackArgs args)
    {
        ChooseEquipment(Hero.MainHero);
    }

    // companion gear

    private bool EnlistmentCompanionEquipmentSubmenuCondition(MenuCallbackArgs args)
    {
        // The submenu entry is hidden while the player has no clan companions in the main party.
        if (SubModule.EnlistmentBehavior.IsEnlisted == false)
        {
            return false;
        }

        if (Clan.PlayerClan.Heroes.Any(h => h.PartyBelongedTo == MobileParty.MainParty && h != Hero.MainHero) == false)
        {
            return false;
        }

        args.optionLeaveType = GameMenuOption.LeaveType.Submenu;

        // The entry is flagged as soon as one companion has an unlocked upgrade; the loop stops at
        // the first such companion.
        foreach (Hero hero in Clan.PlayerClan.Heroes.Where(h => h.PartyBelongedTo == MobileParty.MainParty && h != Hero.MainHero))
        {
            CharacterObject loadout = SubModule.EnlistmentBehavior.GetGear(hero);

            if (GetAvailableEquipment(hero).Any(c => UnlockLevel(c) <= hero.Level && c.Level > (loadout?.Level ?? 0)))
            {
                args.OptionQuestData = GameMenuOption.IssueQuestFlags.ActiveStoryQuest;
                break;
            }
        }
        return true;
    }

    private void EnlistmentCompanionEquipmentSubmenuConsequence(MenuCallbackArgs args)
    {
        // Opens the companion submenu, whose init builds the per-companion repeat list.
        GameMenu.SwitchToMenu("enlistment_companion_equipment");
    }

    // choose_role
    private bool EnlistmentChooseRoleCondition(MenuCallbackArgs args)
    {
        if (SubModule.EnlistmentBehavior.IsEnlisted == false)
        {
            return false;
        }

        // Picks the option's icon from the current role; None also gets the quest flag to draw
        // attention, and roles not listed leave the icon as it was.
        switch (SubModule.EnlistmentBehavior.PartyRole)
        {
            case PerkRole.Quartermaster:    args.optionLeaveType = GameMenuOption.LeaveType.Warehouse; break;
            case PerkRole.Surgeon:          args.optionLeaveType = GameMenuOption.LeaveType.ShowMercy; break;
            case PerkRole.Scout:            args.optionLeaveType = GameMenuOption.LeaveType.SneakIn; break;
            case PerkRole.Engineer:         args.optionLeaveType = GameMenuOption.LeaveType.Craft; break;
            case PerkRole.None: args.optionLeaveType = GameMenuOption.LeaveType.Default;
                args.OptionQuestData = GameMenuOption.IssueQuestFlags.ActiveStoryQuest;
                break;
        }

        // The label shows the enum member name as it stands.
        MBTextManager.SetTextVariable("PARTYROLE", SubModule.EnlistmentBehavior.PartyRole.ToString());

        // The option is disabled while fewer days than the cooldown have passed since the last
        // change; with a 7-day cooldown and a change 3 days ago, it stays disabled for 4 more
        // days.
        if (SubModule.EnlistmentBehavior.LastChangedRole.ElapsedDaysUntilNow < ROTSettings.PartyRoleChangeCoolDown)
        {
            args.Tooltip = new TextObject("{=ROTsWH08a1d}You may only change your party role every {DAYS} days").SetTextVariable("DAYS", ROTSettings.PartyRoleChangeCoolDown);
            args.IsEnabled = false;
        }

        // Relation is measured between the pair of heroes the diplomacy model picks for the player
        // and the lord.
        Campaign.Current.Models.DiplomacyModel.GetHeroesForEffectiveRelation(Hero.MainHero, SubModule.EnlistmentBehavior.EnlistedHero, out Hero relationHero1, out Hero relationHero2);
        var heroRelation = CharacterRelationManager.GetHeroRelation(relationHero1, relationHero2);

        var requiredRelationScore = 10;

        // When relationship requirements are on and relation is under 10, the option is disabled
        // with this tooltip, replacing any cooldown tooltip set above, and the None role's
        // attention flag is cleared.
        if (ROTSettings.RelationshipRequirements && heroRelation < requiredRelationScore)
        {
            var t = new TextObject("{=ROTXphLlVvc}You must prove yourself ({AMOUNT}) to {HERO.NAME} before {?HERO.GENDER}she{?}he{\\?} will let you take on additional responsibilities")
                .SetTextVariable("AMOUNT", requiredRelationScore);

            // Fills HERO.NAME and HERO.GENDER so the tooltip names the lord and picks she or he.
            StringHelpers.SetCharacterProperties("HERO", SubModule.EnlistmentBehavior.EnlistedHero.CharacterObject, t);
            args.Tooltip = t;
            args.IsEnabled = false;
            args.OptionQuestData = GameMenuOption.IssueQuestFlags.None;
        }

        // Returning true keeps the option visible even while it is disabled.
        return true;
    }

    // command_formation
    private bool EnlistmentCommandFormationCondition(MenuCallbackArgs args)
    {
        if (SubModule.EnlistmentBehavior.IsEnlisted == false)
        {
            return false;
        }

        // Shows whether the player commands a formation as the localized yes or no text.
        args.optionLeaveType = GameMenuOption.LeaveType.ForceToGiveTroops;
        MBTextManager.SetTextVariable("COMMANDFORMATION", SubModule.EnlistmentBehavior.CommandFormation ? GameTexts.FindText("str_yes") : GameTexts.FindText("str_no"));

        Campaign.Current.Models.DiplomacyModel.GetHeroesForEffectiveRelation(Hero.MainHero, SubModule.EnlistmentBehavior.EnlistedHero, out Hero relationHero1, out Hero relationHero2);
        var heroRelation = CharacterRelationManager.GetHeroRelation(relationHero1, relationHero2);

        // Formation command needs relation 20, twice the threshold for changing party role.
        var requiredRelationScore = 20;

        if (ROTSettings.RelationshipRequirements && heroRelation < requiredRelationScore)
        {
            var t = new TextObject("{=ROTXphLlVvc}You must prove yourself ({AMOUNT}) to {HERO.NAME} before {?HERO.GENDER}she{?}he{\\?} will let you take on additional responsibilities")
                .SetTextVariable("AMOUNT", requiredRelationScore);

            StringHelpers.SetCharacterProperties("HERO", SubModule.EnlistmentBehavior.EnlistedHero.CharacterObject, t);
            args.Tooltip = t;
            args.IsEnabled = false;
            args.OptionQuestData = GameMenuOption.IssueQuestFlags.None;
        }

        return true;
    }

    private void EnlistmentCommandFormationConsequence(MenuCallbackArgs args)
    {
        // Toggles the flag and reopens the field menu so the label is redrawn; the tick then moves
        // to the settlement menu if the lord's party is in a settlement.
        SubModule.EnlistmentBehavior.CommandFormation = !SubModule.EnlistmentBehavior.CommandFormation;
        GameMenu.SwitchToMenu("enlistment_wait");
    }

    // wait_in_town
    private bool EnlistmentWaitInTownsCondition(MenuCallbackArgs args)
    {
        if (SubModule.EnlistmentBehavior.IsEnlisted == false)
        {
            return false;
        }

        // Shows the Pause in Towns setting that OnSettlementEntered reads before moving the player
        // into a town.
        MBTextManager.SetTextVariable("WAITINTOWNS", SubModule.EnlistmentBehavior.WaitInTowns ? GameTexts.FindText("str_yes") : GameTexts.FindText("str_no"));
        args.optionLeaveType = GameMenuOption.LeaveType.Wait;
        return true;
    }

    private void EnlistmentWaitInTownsConsequence(MenuCallbackArgs args)
    {
        // Flipping the flag takes effect from the next town the lord's party enters.
        SubModule.EnlistmentBehavior.WaitInTowns = !SubModule.EnlistmentBehavior.WaitInTowns;
        GameMenu.SwitchToMenu("enlistment_wait");
    }

    //_____________________________________BEGIN Conditions Companion_____________________________________

    // companion gear
    private bool EnlistmentCompanionMenuCondition(MenuCallbackArgs args)
    {
        // Condition evaluated once per repeated entry, with the hero for that entry available from
        // the menu context.
        args.optionLeaveType = GameMenuOption.LeaveType.ManageHideoutTroops;

        // Entries whose repeat object is not a hero are hidden.
        if (args.MenuContext.GetCurrentRepeatableObject() is not Hero hero)
        {
            return false;
        }

        CharacterObject loadout = SubModule.EnlistmentBehavior.GetGear(hero);
        string mightHaveCustom = SubModule.EnlistmentBehavior.GearOverrides.ContainsKey(hero) ? "*" : "";

        // The label reads as the companion's name, a colon, then the loadout name with a trailing
        // asterisk when that companion has hybrid overrides.
        MBTextManager.SetTextVariable("EQUIPMENT", new TextObject("{=!}{NAME}: {TROOP}").SetTextVariable("NAME", hero.Name).SetTextVariable("TROOP", (loadout?.Name ?? new TextObject("{=koX9okuG}None")) + mightHaveCustom));

        // Same upgrade test as for the player, but against this companion's level and loadout.
        if (GetAvailableEquipment(hero).Any(c => UnlockLevel(c) <= hero.Level && c.Level > (loadout?.Level ?? 0)))
        {
            args.OptionQuestData = GameMenuOption.IssueQuestFlags.ActiveStoryQuest;
        }

        return true;
    }

    private void EnlistmentCompanionMenuConsequence(MenuCallbackArgs args)
    {
        // The selected repeat object is the companion whose entry was clicked; ChooseEquipment
        // returns at once if it is null.
        ChooseEquipment((Hero)args.MenuContext.GetSelectedObject());
    }

    //_____________________________________BEGIN Equipment Methods_____________________________________

    private readonly Dictionary<Clan, IEnumerable<CharacterObject>> _equipmentCache = new();

    /// <summary>
    /// Returns an empty list when not enlisted or when hero is null; otherwise the troop trees of
    /// the lord's clan default party template, without duplicates, ordered by tier and then by
    /// fallback formation class.
    /// </summary>
    private IEnumerable<CharacterObject> GetAvailableEquipment(Hero hero)
    {
        if (!SubModule.EnlistmentBehavior.IsEnlisted || hero == null)
        {
            return new List<CharacterObject> { };
        }

        // Each clan's list is filled once and reused afterwards. The list always comes from the
        // current lord's clan template, whichever hero is passed in.
        Clan clan = SubModule.EnlistmentBehavior.EnlistedHero.Clan;
        // The cache is keyed by clan, so enlisting under a lord of another clan builds a new entry
        // while the old one stays stored.
        if (_equipmentCache.ContainsKey(clan) == false)
        {
            IEnumerable<CharacterObject> troops = new List<CharacterObject> { };

            // Each template stack's troop is expanded with ROTTroopRecruiter.TraverseTree, and
            // each step's concatenation is turned into a list.
            foreach (PartyTemplateStack t in SubModule.EnlistmentBehavior.EnlistedHero.Clan.DefaultPartyTemplate.Stacks)
            {
                troops = troops.Concat(ROTTroopRecruiter.TraverseTree(t.Character)).ToList();
            }

            // The stored value is an ordered query over the built list rather than a list, so
            // Distinct and the sort run again each time it is enumerated.
            _equipmentCache[clan] = troops.Distinct().OrderBy(c => c.Tier).ThenBy(c => c.DefaultFormationClass.FallbackClass());
        }
        return _equipmentCache[clan];
    }

    /// <summary>
    /// Lets the player pick a loadout for a hero, who may be the player or a companion: own gear, a
    /// hybrid set, one of the lord's clan troops, or the giant when serving a Free Folk lord.
    /// </summary>
    private void ChooseEquipment(Hero hero)
    {
        if (hero == null)
        {
            return;
        }

        // The title names the companion when the hero is not the player.
        var title = hero == Hero.MainHero
            ? new TextObject("{=ROT1PtxLYML}Choose Your Equipment").ToString()
            : new TextObject("{=ROTFsHFpjQV}Choose {NAME}'s Equipment").SetTextVariable("NAME", hero.Name).ToString();

        // Pause game time
        var currentMode = Campaign.Current.TimeControlMode;

        Campaign.Current.TimeControlMode = CampaignTimeControlMode.Stop;

        // Candidate troops come from the lord's clan list, while unlocking is checked against the
        // chosen hero's level, so a low-level companion may see fewer enabled rows than the
        // player.
        List<InquiryElement> inquiryElements = GetAvailableEquipment(SubModule.EnlistmentBehavior.EnlistedHero).ToList()
            .ConvertAll(t => new InquiryElement(t, t.Name.ToString(), new ImageIdentifier(CampaignUIHelper.GetCharacterCode(t)), UnlockLevel(t) <= hero.Level,
                                                new TextObject("{=ROTjbcLXkye} Unlocked at level {LEVEL}").SetTextVariable("LEVEL", Math.Max(UnlockLevel(t), 1)).ToString()));

        // The hybrid choice carries the string "custom" as its identifier, which the result
        // handler tests for to start the two-step hybrid picker.
        inquiryElements = inquiryElements.Prepend(new InquiryElement("custom", new TextObject("{=ROTuoDdRu4m}Use Hybrid Gearset").ToString(), null, true,
                                                                     new TextObject("{=ROTvcHvVilD}Use a mix of gear from your party and your own gear").ToString())).ToList();

        // Prepended after the hybrid row, so it ends up first; its null identifier is stored as
        // the loadout, which reads back as "None" in the menus.
        inquiryElements = inquiryElements.Prepend(new InquiryElement(null, new TextObject("{=ROTg4g1ozzX}Use Own Gear").ToString(), new ImageIdentifier(CampaignUIHelper.GetCharacterCode(Hero.MainHero.CharacterObject)))).ToList();

        // The giant row is added only when the lord's faction is the FreeFolk kingdom, and is
        // enabled only once the dialog purchase has put the giant in UnlockedCharacters.
        if (SubModule.EnlistmentBehavior.EnlistedHero.MapFaction == ROTKingdoms.FreeFolk)
        {
            CharacterObject giant = CharacterObject.Find("giant");

            TextObject hint = SubModule.EnlistmentBehavior.UnlockedCharacters.Contains(giant)
                ? new TextObject("{=!}SMAAAAAAAAAAAASSHH!!!")
                : new TextObject("{=ROTSJfzWuLE}Learn Mag's Secret");

            inquiryElements = inquiryElements.Append(new InquiryElement(giant, giant.Name.ToString(), new ImageIdentifier(CampaignUIHelper.GetCharacterCode(giant)),
                                                                        SubModule.EnlistmentBehavior.UnlockedCharacters.Contains(giant), hint.ToString())).ToList();
        }

        MBInformationManager.ShowMultiSelectionInquiry(new MultiSelectionInquiryData(title,
                                                                                     string.Empty,
                                                                                     inquiryElements,
                                                                                     true,
                                                                                     1,
                                                                                     1,
                                                                                     GameTexts.FindText("str_done").ToString(),
                                                                                     GameTexts.FindText("str_cancel").ToString(),
                                                                                     result =>
                                                                                     {
                                                                                         // Choosing the hybrid row hands off to
                                                                                         // CreateCustomGearset, which takes care of restoring
                                                                                         // the time mode and the menu itself.
                                                                                         if (result.First().Identifier is string s && s == "custom")
                                                                                         {
                                                                                             CreateCustomGearset(hero, currentMode);
                                                                                         }
                                                                                         else
                                                                                         {
                                                                                             // Any other row's identifier is a troop, or null for
                                                                                             // own gear, and becomes the hero's new loadout.
                                                                                             var gear = (CharacterObject)result?.First().Identifier;

                                                                                             if (!SubModule.EnlistmentBehavior.Gear.ContainsKey(hero))
                                                                                             {
                                                                                                 SubModule.EnlistmentBehavior.Gear.Add(hero, gear);
                                                                                             }

                                                                                             SubModule.EnlistmentBehavior.Gear[hero] = gear;
                                                                                             // Choosing a plain loadout drops any hybrid
                                                                                             // overrides, which removes the asterisk and empties
                                                                                             // the gear tooltip.
                                                                                             SubModule.EnlistmentBehavior.GearOverrides.Remove(hero);

                                                                                             // Returns to the menu the picker was opened from:
                                                                                             // the field wait menu for the player, the companion
                                                                                             // submenu for a companion.
                                                                                             GameMenu.SwitchToMenu(hero == Hero.MainHero ? "enlistment_wait" : "enlistment_companion_equipment");
                                                                                             Campaign.Current.TimeControlMode = currentMode;
                                                                                         }
                                                                                     },
                                                                                     delegate { Campaign.Current.TimeControlMode = currentMode; }), false);
    }

    /// <summary>
    /// Per-piece price grows linearly with tier: tier 1 costs 200, tier 5 costs 1,000.
    /// </summary>
    private int GetGearCost(CharacterObject character)
    {
        return character.Tier * 200;
    }

    /// <summary>
    /// Builds the tooltip for a hybrid loadout by naming the hero's own items in each overridden
    /// slot; returns empty when there are no overrides or every overridden slot is empty.
    /// </summary>
    private TextObject GetGearHint(Hero hero)
    {
        if (!SubModule.EnlistmentBehavior.GearOverrides.ContainsKey(hero))
        {
            return TextObject.Empty;
        }

        var gearNames = string.Empty;
        foreach (var i in SubModule.EnlistmentBehavior.GearOverrides[hero])
        {
            // Names are read from what the hero currently wears in that slot, not from what was
            // worn when the overrides were chosen.
            var item = hero.BattleEquipment[i].Item;

            if (item == null)
            {
                continue;
            }

            gearNames += Environment.NewLine + item.Name;
        }

        if (gearNames.Length > 0)
        {
            // The item names are joined on new lines after the heading text.
            return new TextObject("{=ROTHi8enGgi}Bringing own gear:" + Environment.NewLine + gearNames);
        }

        return TextObject.Empty;
    }

    /// <summary>
    /// Two-step hybrid setup: choose a base troop, then choose which of the hero's own equipped
    /// items replace that troop's items; the chosen slot indices are saved as overrides and the
    /// base troop as the loadout.
    /// </summary>
    private void CreateCustomGearset(Hero hero, CampaignTimeControlMode currentMode)
    {
        // Base troop
        var titleBase = new TextObject("{=ROTuuIiqu4t}Choose Base Troop").ToString();

        // Base troop rows are unlocked by the hero's level, just as in ChooseEquipment.
        List<InquiryElement> inquiryElementBase = GetAvailableEquipment(SubModule.EnlistmentBehavior.EnlistedHero).ToList()
            .ConvertAll(t => new InquiryElement(t, t.Name.ToString(), new ImageIdentifier(CampaignUIHelper.GetCharacterCode(t)), UnlockLevel(t) <= hero.Level,
                                                new TextObject("{=ROTjbcLXkye} Unlocked at level {LEVEL}").SetTextVariable("LEVEL", Math.Max(UnlockLevel(t), 1)).ToString()));

        MBInformationManager.ShowMultiSelectionInquiry(new MultiSelectionInquiryData(titleBase,
                                                                                     string.Empty,
                                                                                     inquiryElementBase,
                                                                                     true,
                                                                                     1,
                                                                                     1,
                                                                                     GameTexts.FindText("str_done").ToString(),
                                                                                     GameTexts.FindText("str_cancel").ToString(),
                                                                                     result =>
                                                                                     {
                                                                                         // Exactly one base troop is selected, which the
                                                                                         // second picker compares against slot by slot.
                                                                                         CharacterObject template = (CharacterObject)result.First().Identifier;

                                                                                         var title = new TextObject("{=ROTbufDbii3}Choose which of your own gear to bring to battle").ToString();

                                                                                         List<InquiryElement> inquiryElements = new();

                                                                                         // One row per slot where the hero wears something;
                                                                                         // the hint names the base troop's item in that slot
                                                                                         // that would be replaced, or reports an empty slot.
                                                                                         for (var i = 0; i < 12; i++)
                                                                                         {
                                                                                             ItemObject current = hero.BattleEquipment[i].Item;
                                                                                             ItemObject templateItem = template.FirstBattleEquipment[i].Item;

                                                                                             if (current == null)
                                                                                             {
                                                                                                 continue;
                                                                                             }

                                                                                             var hint = templateItem == null ? "Replacing empty slot" : "Replacing " + templateItem.Name;

                                                                                             // The row identifier is the slot index, cast back to
                                                                                             // int when the overrides are saved.
                                                                                             inquiryElements.Add(new InquiryElement(i, current.Name.ToString(), new ImageIdentifier(current), true, hint));
                                                                                         }

                                                                                         MBInformationManager.ShowMultiSelectionInquiry(new MultiSelectionInquiryData(title,
                                                                                                                                                                      string.Empty,
                                                                                                                                                                      inquiryElements,
                                                                                                                                                                      true,
                                                                                                                                                                      1,
                                                                                                                                                                      inquiryElements.Count,
                                                                                                                                                                      GameTexts.FindText("str_done").ToString(),
                                                                                                                                                                      GameTexts.FindText("str_cancel").ToString(),
                                                                                                                                                                      delegate(List<InquiryElement> chosenSlots)
                                                                                                                                                                      {
                                                                                                                                                                          // A fresh list replaces any earlier overrides, so
                                                                                                                                                                          // picking again does not pile up old slots.
                                                                                                                                                                          SubModule.EnlistmentBehavior.GearOverrides[hero] = new List<int>();

                                                                                                                                                                          foreach (InquiryElement i in chosenSlots)
                                                                                                                                                                          {
                                                                                                                                                                              SubModule.EnlistmentBehavior.GearOverrides[hero].Add((int)i.Identifier);
                                                                                                                                                                          }

                                                                                                                                                                          // Indexer assignment adds or replaces the hero's
                                                                                                                                                                          // loadout, unlike the Add used in ChooseEquipment.
                                                                                                                                                                          SubModule.EnlistmentBehavior.Gear[hero] = template;

                                                                                                                                                                          GameMenu.SwitchToMenu(hero == Hero.MainHero ? "enlistment_wait" : "enlistment_companion_equipment");
                                                                                                                                                                          Campaign.Current.TimeControlMode = currentMode;
                                                                                                                                                                      },
                                                                                                                                                                      delegate { Campaign.Current.TimeControlMode = currentMode; }), false);
                                                                                     },
                                                                                     delegate { Campaign.Current.TimeControlMode = currentMode; }), false);
    }

    /// <summary>
    /// Level at which a troop's gear unlocks: the troop's level plus the configured offset, so a
    /// level-21 troop with an offset of -5 unlocks at level 16.
    /// </summary>
    private int UnlockLevel(CharacterObject c)
    {
        return c.Level + ROTSettings.GearLevelOffset;
    }

    //_____________________________________BEGIN Party Role Methods_____________________________________

    public override void SyncData(IDataStore dataStore)
    {
    }

    /// <summary>
    /// Lets the player pick any PerkRole value; confirming stores it, restarts the cooldown for
    /// every role except None, and returns to the field wait menu.
    /// </summary>
    private void EnlistmentChooseRoleConsequence(MenuCallbackArgs args)
    {
        // Pause game time
        var currentMode = Campaign.Current.TimeControlMode;
        Campaign.Current.TimeControlMode = CampaignTimeControlMode.Stop;

        // Every member of the enum is listed, including None, with no image.
        List<InquiryElement> roles = Enum.GetValues(typeof(PerkRole)).Cast<PerkRole>().ToList()
            .ConvertAll(t => new InquiryElement(t, t.ToString(), null));

        var title = new TextObject("{=ROTT1usf37GE}Choose Your Party Role").ToString();

        MBInformationManager.ShowMultiSelectionInquiry(new MultiSelectionInquiryData(title,
                                                                                     string.Empty,
                                                                                     roles,
                                                                                     true,
                                                                                     1,
                                                                                     1,
                                                                                     GameTexts.FindText("str_done").ToString(),
                                                                                     GameTexts.FindText("str_cancel").ToString(),
                                                                                     result =>
                                                                                     {
                                                                                         // Exactly one role can be chosen, since minimum and
                                                                                         // maximum selection are both 1.
                                                                                         SubModule.EnlistmentBehavior.PartyRole = (PerkRole)result.First().Identifier;

                                                                                         if (SubModule.EnlistmentBehavior.PartyRole != PerkRole.None)
                                                                                         {
                                                                                             // Only a real role starts the cooldown; choosing
                                                                                             // Scout on day 10 with a 7-day cooldown disables the
                                                                                             // option until day 17, while choosing None leaves
                                                                                             // the timer untouched.
                                                                                             SubModule.EnlistmentBehavior.LastChangedRole = CampaignTime.Now;
                                                                                         }

                                                                                         // Reopening the field menu redraws the role label
                                                                                         // and icon before the saved time mode is restored.
                                                                                         GameMenu.SwitchToMenu("enlistment_wait");
                                                                                         Campaign.Current.TimeControlMode = currentMode;
                                                                                     },
                                                                                     (_) => Campaign.Current.TimeControlMode = currentMode), false);
    }
}
