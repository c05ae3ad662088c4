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
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;

namespace Launcher
{
    // Game menus, conversations, inquiries and settlement entry, as the host's UI offers them.
    public partial class Verbs
    {
        private void AddMenuVerbs()
        {
            Add("menu", "menu [id]: opens a game menu, or shows the current one", a => Menu(a));
            Add("option", "option <id|n>: chooses an option of the current game menu", a => Option(a[0]));
            Add("menus", "menus: lists the game menu ids", _ => Console.WriteLine(string.Join(" ", RequireCampaign().GameMenuManager.Menus.Select(m => m.StringId).OrderBy(m => m))));
            Add("talk", "talk <hero or character id>: opens a conversation (e.g. with a hero, a castellan, a trader)", a => Talk(a[0]));
            Add("say", "say <n>: chooses line n in the conversation", a => RequireCampaign().ConversationManager.ChoosePlayerOption(int.Parse(a[0])));
            Add("answer", "answer yes|no|<n>[,<n>...]|<text>: answers the open inquiry", a => Answer(a));
            Add("enter", "enter <settlement id>: the main party enters a settlement and its menu opens (a besieged one offers to join the siege)", a => Enter(a[0]));
            Add("leave", "leave: the main party leaves its settlement", _ => Leave());
        }

        private static void Menu(string[] args)
        {
            GameMenuManager manager = RequireCampaign().GameMenuManager;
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

            GameMenu.ActivateGameMenu(args[0]);
        }

        private static void Option(string idOrIndex)
        {
            GameMenuManager manager = RequireCampaign().GameMenuManager;
            MenuContext context = manager.CurrentMenuContext ?? throw new InvalidOperationException("no game menu open");
            string id = idOrIndex;
            if (int.TryParse(idOrIndex, out int index))
            {
                List<GameMenuOption> options = manager.GetAvailableOptions(context);
                id = index >= 0 && index < options.Count ? options[index].IdString : throw new ArgumentException("no option " + index);
            }

            manager.SelectOption(id);
        }

        private static void Talk(string id)
        {
            RequireCampaign();
            Hero hero = Hero.Find(id);
            CharacterObject character = hero?.CharacterObject ?? MBObjectManager.Instance.GetObject<CharacterObject>(id) ?? FindHero(id).CharacterObject;
            CampaignMapConversation.OpenConversation(
                new ConversationCharacterData(CharacterObject.PlayerCharacter, PartyBase.MainParty),
                new ConversationCharacterData(character, character.HeroObject?.PartyBelongedTo?.Party));
        }

        private static void Answer(string[] args)
        {
            string text = string.Join(" ", args);
            bool answered;
            if (MBInformationManager.CurrentMultiSelectionInquiry != null)
            {
                List<int> indices = text == "no" || text.Length == 0
                    ? new List<int>()
                    : text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                answered = MBInformationManager.AnswerMultiSelectionInquiry(indices);
            }
            else if (InformationManager.CurrentTextInquiry != null)
            {
                answered = InformationManager.AnswerTextInquiry(text == "no" ? null : text);
            }
            else if (InformationManager.CurrentInquiry != null)
            {
                answered = InformationManager.AnswerInquiry(text == "yes" || text == "y" || text == "0");
            }
            else if (MBInformationManager.CurrentSceneNotification != null)
            {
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

            RequireCampaign().ConversationManager.ContinueConversation();
        }

        private static void Enter(string settlementId)
        {
            Settlement settlement = FindSettlement(settlementId);
            MobileParty party = MobileParty.MainParty;
            party.Position2D = settlement.GatePosition;
            EncounterManager.StartSettlementEncounter(party, settlement);
            if (settlement.IsUnderSiege && party.BesiegerCamp == null)
            {
                GameMenu.ActivateGameMenu("join_siege_event");
                return;
            }

            Campaign.Current.Models.SettlementAccessModel.CanMainHeroEnterSettlement(settlement, out SettlementAccessModel.AccessDetails access);
            if (access.AccessLevel == SettlementAccessModel.AccessLevel.NoAccess)
            {
                GameMenu.ActivateGameMenu(settlement.IsCastle ? "castle_outside" : "town_outside");
                return;
            }

            PlayerEncounter.EnterSettlement();
            EnterSettlementAction.ApplyForParty(party, settlement);
            CampaignEventDispatcher.Instance.LocationCharactersAreReadyToSpawn(new Dictionary<string, int>());
            GameMenu.ActivateGameMenu(settlement.IsCastle ? "castle" : settlement.IsTown ? "town" : settlement.IsVillage ? "village" : "town");
        }

        private static void Leave()
        {
            RequireCampaign().GameMenuManager.ExitAll();
            LeaveSettlementAction.ApplyForParty(MobileParty.MainParty);
            PlayerEncounter.LeaveSettlement();
            PlayerEncounter.Finish();
            Console.WriteLine("[map] the main party is on the map");
        }
    }
}
