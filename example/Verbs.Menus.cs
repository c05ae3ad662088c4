/*
 * Console verbs that drive the campaign's menu and dialogue flow: opening or reprinting game
 * menus, picking their options, starting conversations, choosing lines, answering whichever
 * inquiry is on screen, and moving parties into and out of settlements. Most verbs go through
 * RequireCampaign, so they fail when no campaign runs. Answer checks the UI in a fixed order: a
 * multi-selection popup movie first, then the inquiry managers. After an accepted answer it
 * continues the open conversation. Enter and Leave take the main party through a player encounter
 * and its menus, while any other party is moved by the settlement actions alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Core.ViewModelCollection.Information;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.GauntletUI.Data;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade.ViewModelCollection.Inquiries;
using TaleWorlds.ObjectSystem;
using TaleWorlds.ScreenSystem;

namespace Launcher
{
    // Game menus, conversations, inquiries and settlement entry, as the host's UI offers them.
    public partial class Verbs
    {
        private void AddMenuVerbs()
        {
            Add("menu", "menu [id]: opens a game menu, or shows the current one", a => Menu(a));
            Add("option", "option <n|id>: chooses the option at place n of the shown list (or the first with that id)", a => Option(a[0]));
            // The ids are sorted so that one is easy to find in a long list.
            Add("menus", "menus: lists the game menu ids", _ => Console.WriteLine(string.Join(" ", RequireCampaign().GameMenuManager.Menus.Select(m => m.StringId).OrderBy(m => m))));
            Add("talk", "talk <hero or character id>: opens a conversation (e.g. with a hero, a castellan, a trader)", a => Talk(a[0]));
            // The number goes straight to ChoosePlayerOption, and no range check is made here.
            Add("say", "say <n>: chooses line n in the conversation", a => RequireCampaign().ConversationManager.ChoosePlayerOption(int.Parse(a[0])));
            Add("answer", "answer yes|no|<n>[,<n>...]|<text>: answers the open inquiry; on a popup of rows (the storyline wars) clicks rows n... then Done, or no: Cancel", a => Answer(a));
            // With no party given, "main" is passed on. Enter treats the found party as the main
            // party only through its IsMainParty flag.
            Add("enter", "enter <settlement id> [party or hero id]: the main party enters a settlement and its menu opens (a besieged one offers to join the siege), or another party enters it", a => Enter(a[0], a.Length > 1 ? a[1] : "main"));
            Add("leave", "leave [party or hero id]: the main party (or another party) leaves its settlement", a => Leave(a.Length > 0 ? a[0] : "main"));
        }

        private static void Menu(string[] args)
        {
            GameMenuManager manager = RequireCampaign().GameMenuManager;
            // With no argument, the current menu is shown again rather than a new one activated.
            if (args.Length == 0)
            {
                if (manager.CurrentMenuContext == null)
                {
                    Console.WriteLine("[menu] none open");
                }
                else
                {
                    manager.Show(manager.CurrentMenuContext);
                }

                return;
            }

            // The id is passed unchecked to ActivateGameMenu.
            GameMenu.ActivateGameMenu(args[0]);
        }

        private static void Option(string idOrIndex)
        {
            GameMenuManager manager = RequireCampaign().GameMenuManager;
            MenuContext context = manager.CurrentMenuContext ?? throw new InvalidOperationException("no game menu open");
            // A numeric argument is a place in the list of available options, not in the full
            // menu, so "option 2" picks the third entry GetAvailableOptions returns. Anything that
            // does not parse as an int is handed to SelectOption as an option id.
            if (int.TryParse(idOrIndex, out int index))
            {
                List<GameMenuOption> options = manager.GetAvailableOptions(context);
                // An out-of-range place, including a negative one, throws before any option is
                // selected.
                manager.SelectOption(index >= 0 && index < options.Count ? options[index] : throw new ArgumentException("no option " + index));
                return;
            }

            manager.SelectOption(idOrIndex);
        }

        private static void Talk(string id)
        {
            RequireCampaign();
            Hero hero = Hero.Find(id);
            // The lookup order is a hero with that id, then any character object with that id,
            // then FindHero, whose own failure ends the verb.
            CharacterObject character = hero?.CharacterObject ?? MBObjectManager.Instance.GetObject<CharacterObject>(id) ?? FindHero(id).CharacterObject;
            CampaignMapConversation.OpenConversation(
                new ConversationCharacterData(CharacterObject.PlayerCharacter, PartyBase.MainParty),
                new ConversationCharacterData(character, character.HeroObject?.PartyBelongedTo?.Party));
        }

        private static void Answer(string[] args)
        {
            // The arguments are joined with spaces again so that free-text answers keep their
            // words. For example, "answer 1 3" becomes "1 3", which Indices splits on commas and
            // spaces into [1, 3].
            string text = string.Join(" ", args);
            // This is evaluated only on the branches that need numbers, so a text or yes/no answer
            // never reaches int.Parse. "no" or an empty answer means no rows, and any other
            // non-numeric word on those branches throws a FormatException.
            List<int> Indices() => text == "no" || text.Length == 0
                ? new List<int>()
                : text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            bool answered;
            // A popup is recognised only through the view model of the focused layer's last movie.
            // It is answered by clicking its buttons and returns without the conversation step
            // below.
            if (ScreenManager.FocusedLayer is GauntletLayer layer && layer.Movies.LastOrDefault() is GauntletMovie movie && movie.ViewModel is MultiSelectionQueryPopUpVM popup)
            {
                AnswerPopup(movie, popup, text == "no", Indices());
                return;
            }

            // Only the first open kind of inquiry is answered, in the order listed here.
            if (MBInformationManager.CurrentMultiSelectionInquiry != null)
            {
                answered = MBInformationManager.AnswerMultiSelectionInquiry(Indices());
            }
            else if (InformationManager.CurrentTextInquiry != null)
            {
                answered = InformationManager.AnswerTextInquiry(text == "no" ? null : text);
            }
            else if (InformationManager.CurrentInquiry != null)
            {
                // Anything other than yes, y or 0 counts as a negative answer, so "answer 1"
                // declines.
                answered = InformationManager.AnswerInquiry(text == "yes" || text == "y" || text == "0");
            }
            else if (MBInformationManager.CurrentSceneNotification != null)
            {
                // For a scene notification, every text except "no" accepts.
                answered = MBInformationManager.AnswerSceneNotification(text != "no");
            }
            else
            {
                Console.WriteLine("no inquiry is open");
                return;
            }

            if (!answered)
            {
                Console.WriteLine("that answer is not accepted");
                return;
            }

            // The conversation advances only after an accepted answer. The null-conditional guards
            // only against a missing campaign.
            Campaign.Current?.ConversationManager.ContinueConversation();
        }

        // A popup's rows are toggle buttons: each row given is clicked (ticked or unticked), then Done (or Cancel for no).
        private static void AnswerPopup(GauntletMovie movie, MultiSelectionQueryPopUpVM popup, bool cancel, List<int> rows)
        {
            foreach (int row in rows)
            {
                // An out-of-range row throws partway through the loop. Rows toggled earlier stay
                // toggled, and no button is clicked.
                InquiryElementVM element = row >= 0 && row < popup.InquiryElements.Count ? popup.InquiryElements[row] : throw new ArgumentException("no row " + row);
                element.IsSelected = !element.IsSelected;
                Console.WriteLine("  row " + row + " " + element.Text + (element.IsSelected ? " ticked" : " unticked"));
            }

            // A zero-length application frame runs between the toggles and the click, so the
            // toggled selections have been ticked through before Done or Cancel acts.
            ApplicationTick(0f);
            movie.Click(cancel ? "ExecuteNegativeAction" : "ExecuteAffirmativeAction");
        }

        private static void Enter(string settlementId, string partyId)
        {
            Settlement settlement = FindSettlement(settlementId);
            MobileParty party = FindParty(partyId);
            // The party is moved onto the gate first, so both the main-party path and the
            // other-party path start from the settlement's position.
            party.Position2D = settlement.GatePosition;
            if (!party.IsMainParty)
            {
                Console.WriteLine("[map] " + party.Name + " enters " + settlement.Name);
                EnterSettlementAction.ApplyForParty(party, settlement);
                return;
            }

            // From here on only the main party is handled. The encounter starts before any menu is
            // chosen, and the outcome is one of three: join the siege, stay outside, or go inside.
            EncounterManager.StartSettlementEncounter(party, settlement);
            // A besieged settlement goes to the join-siege menu without entering, unless the party
            // already sits in a besieger camp.
            if (settlement.IsUnderSiege && party.BesiegerCamp == null)
            {
                GameMenu.ActivateGameMenu("join_siege_event");
                return;
            }

            // Only the access level filled in through the out parameter is used. The method's
            // return value is ignored.
            Campaign.Current.Models.SettlementAccessModel.CanMainHeroEnterSettlement(settlement, out SettlementAccessModel.AccessDetails access);
            if (access.AccessLevel == SettlementAccessModel.AccessLevel.NoAccess)
            {
                GameMenu.ActivateGameMenu(settlement.IsCastle ? "castle_outside" : "town_outside");
                return;
            }

            // The steps run in this order: the encounter enters, the party joins the settlement,
            // the location-characters event fires with an empty dictionary, and only then does the
            // settlement menu open.
            PlayerEncounter.EnterSettlement();
            EnterSettlementAction.ApplyForParty(party, settlement);
            CampaignEventDispatcher.Instance.LocationCharactersAreReadyToSpawn(new Dictionary<string, int>());
            bool enemy = FactionManager.IsAtWarAgainstFaction(settlement.MapFaction, Hero.MainHero.MapFaction);
            // A castle gives castle_outside when its faction is at war with the main hero's
            // faction, and castle otherwise. A village always gives village. Anything else gives
            // town_outside or town by the same war test.
            GameMenu.ActivateGameMenu(settlement.IsCastle ? (enemy ? "castle_outside" : "castle") : settlement.IsVillage ? "village" : enemy ? "town_outside" : "town");
        }

        private static void Leave(string partyId)
        {
            MobileParty party = FindParty(partyId);
            if (!party.IsMainParty)
            {
                Console.WriteLine("[map] " + party.Name + " leaves " + party.CurrentSettlement?.Name);
                LeaveSettlementAction.ApplyForParty(party);
                return;
            }

            // The menus close before the party leaves, and the encounter is finished last, after
            // which the main party is back on the map.
            RequireCampaign().GameMenuManager.ExitAll();
            LeaveSettlementAction.ApplyForParty(MobileParty.MainParty);
            PlayerEncounter.LeaveSettlement();
            PlayerEncounter.Finish();
            Console.WriteLine("[map] the main party is on the map");
        }
    }
}
