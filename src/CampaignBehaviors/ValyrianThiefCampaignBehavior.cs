/*
 * Runs the Valyrian thief side story in the town with id town_ES2. It places a beggar and a thief
 * there and wires up the conversations that take the player from the beggar's tale to a fight with
 * the thief. On session launch it looks up both characters by string id and registers every
 * dialogue line. Each time location characters are ready to spawn, it tries to add the two to the
 * current settlement. Quest state lives in static flags of ValyrianThiefMissionBehavior:
 * questAllowed gates spawning, the beggar's talk sets hasTalkedToBeggar and wantsQuest, wantsQuest
 * gates the thief's quest lines, and those lines end by calling StartFight.
 */
using System.Collections.Generic;
using Helpers;
using ROT.MissionBehaviors;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;
using System.Linq;
using SandBox;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using ROT.Misc;

namespace ROT.CampaignBehaviors {
    public partial class ValyrianThiefCampaignBehavior : CampaignBehaviorBase {
        /// <summary>
        /// Stays null until OnSessionLaunched looks it up by the id valyrian_beggar.
        /// </summary>
        private CharacterObject _beggar;

        /// <summary>
        /// Stays null until OnSessionLaunched looks it up by the id valyrian_thief.
        /// </summary>
        private CharacterObject _thief;
        public override void RegisterEvents(){
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);
            CampaignEvents.LocationCharactersAreReadyToSpawnEvent.AddNonSerializedListener(this, LocationCharactersAreReadyToSpawn);
            
        }
        /// <summary>
        /// The event carries no settlement, so AddNPCs reads the current one and does its own
        /// filtering.
        /// </summary>
        private void LocationCharactersAreReadyToSpawn(Dictionary<string, int> unusedUsablePointCount) {
            AddNPCs(Settlement.CurrentSettlement);
        }
        private void OnSessionLaunched(CampaignGameStarter starter) {
            _beggar = MBObjectManager.Instance.GetObject<CharacterObject>("valyrian_beggar");
            _thief  = MBObjectManager.Instance.GetObject<CharacterObject>("valyrian_thief");
            AddDialogues(starter);
        }
        /// <summary>
        /// While the quest can still be had, the drunk beggar sits in the tavern of Volantis and
        /// the thief walks its streets.
        /// </summary>
        private void AddNPCs(Settlement settlement) {
            // Returns without spawning when there is no settlement or location complex, when the
            // town is not town_ES2, or when questAllowed is false.
            if (settlement?.LocationComplex == null || settlement.StringId != "town_ES2" || !ValyrianThiefMissionBehavior.questAllowed)
                return;

            // The spawn tags set where each character appears: the beggar on a tavern townsman
            // point, and the thief on a notable point in the town center.
            ROTUtilities.AddToLocation(settlement.LocationComplex.GetLocationWithId("tavern"), _beggar, "sp_tavern_townsman");
            ROTUtilities.AddToLocation(settlement.LocationComplex.GetLocationWithId("center"), _thief, "sp_notable");
        }

        /// <summary>
        /// Beggar lines and thief lines share only the start token; the character id in each
        /// condition decides which set applies.
        /// </summary>
        private void AddDialogues(CampaignGameStarter starter) {
            AddDialoguesForQuestGiver(starter);
            AddDialoguesForThief(starter);
        }
        private void AddDialoguesForQuestGiver(CampaignGameStarter starter) {
            // The beggar's tree runs start to playerchoice1, where the player closes the window or
            // asks him to go on. Then npc_ask_quest leads to npc_ask_quest2, which offers another
            // exit or asks what to do. Then dragon_description leads to dragon_described, which
            // offers refusal (no) or acceptance (okay). Every line checks that the partner is
            // valyrian_beggar.
            starter.AddDialogLine("beggarinitiateconvo",
                                  "start",
                                  "playerchoice1",
                                  "{=maegor1}Kind sir, many years ago while mining, I came across what appeared to be a petrified dragon egg. I kept it hidden away until one night, after much drink, I spilled the beans to a silver-haired fellow claiming the blood of Old Valyria.",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_beggar",
                                  null);
            starter.AddPlayerLine("npc_talk_to_get_quest1",
                                  "playerchoice1",
                                  "close_window",
                                  "{=maegor2}I don't want to be bothered with this.",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_beggar",
                                  null);
            starter.AddPlayerLine("npc_talk_to_get_quest2",
                                  "playerchoice1",
                                  "npc_ask_quest",
                                  "{=maegor3}Get somewhere with this story please, I got shit to do.",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_beggar",
                                  null);
            starter.AddDialogLine("npc_talk_to_get_quest3",
                                  "npc_ask_quest",
                                  "npc_ask_quest2",
                                  "{=maegor4}Well, to make a long story short, when I woke up the next morning, my egg was gone! And what makes this even crazier, I think I saw the same guy walking the streets this very day, and a crimson beast flying over head!",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_beggar",
                                  null);
            starter.AddPlayerLine("npc_talk_to_get_quest4",
                                  "npc_ask_quest2",
                                  "close_window",
                                  "{=maegor5}Well I see you haven't changed after all these years, you are still a blambering drunk, I'll be on my way.",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_beggar",
                                  null);
            starter.AddPlayerLine("npc_talk_to_get_quest5",
                                  "npc_ask_quest2",
                                  "dragon_description",
                                  "{=maegor6}What would you suggest I do about it, even if I did find this supposed dragonlord?",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_beggar",
                                  null);
            starter.AddDialogLine("npc_talk_to_get_quest7",
                                  "dragon_description",
                                  "dragon_described",
                                  "{=maegor7}You can confront the guy and get revenge for an old fart. I could have sold that egg for a pretty penny and maybe I would be drink top shelf instead of fermented horse piss right now.",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_beggar",
                                  null);
            // Both final answers mark the beggar as talked to, whether the player refuses or
            // accepts; leaving earlier through close_window sets no flag.
            starter.AddPlayerLine("npc_talk_to_get_quest8",
                                  "dragon_described",
                                  "no",
                                  "{=maegor8}If this is Rhaegar incarnate, I want no part in your revenge.",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_beggar",
                                  delegate { ValyrianThiefMissionBehavior.hasTalkedToBeggar = true; });
            starter.AddPlayerLine("npc_talk_to_get_quest9",
                                  "dragon_described",
                                  "okay",
                                  "{=maegor9}Okay, I'll atleast look into it. If you never see me again, just know I'm dragon lunch meat for you.",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_beggar",
                                  delegate { ValyrianThiefMissionBehavior.hasTalkedToBeggar = true; });
            // Accepting sets wantsQuest, which unlocks the thief's quest lines.
            starter.AddDialogLine("npc_talk_to_get_quest29",
                                  "okay",
                                  "end",
                                  "{=maegor10}farewell and good luck, hiccup ..",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_beggar",
                                  delegate { ValyrianThiefMissionBehavior.wantsQuest = true; });
            // Refusing clears wantsQuest, so the thief falls back to his no-quest line.
            starter.AddDialogLine("npc_talk_to_get_quest30",
                                  "no",
                                  "end",
                                  "{=maegor11}smart guy, hiccup ..",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_beggar", delegate { ValyrianThiefMissionBehavior.wantsQuest = false; });
        }

        private void AddDialoguesForThief(CampaignGameStarter starter) {
            // The thief's quest lines require wantsQuest as well as his id, so they appear only
            // after the player accepted the beggar's request.
            starter.AddDialogLine("thiefinitiateconvo",
                                  "start",
                                  "playerchoicethief1",
                                  "{=maegor12}Who comes there?",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_thief" && ValyrianThiefMissionBehavior.wantsQuest,
                                  null);
            // The accusation leads to stole_it, whose reply ends the conversation and starts the
            // fight.
            starter.AddPlayerLine("thief_talk_to_player1",
                                  "playerchoicethief1",
                                  "stole_it",
                                  "{=maegor13}Thanks for taming that crimson dragon, you should have never left it's back!",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_thief" && ValyrianThiefMissionBehavior.wantsQuest,
                                  null);
            starter.AddDialogLine("thief_talk_to_player6",
                                  "stole_it",
                                  "end",
                                  "{=maegor14}You threaten a dragon, you die like a sheep!",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_thief" && ValyrianThiefMissionBehavior.wantsQuest,
                                  () => {
                                      // Runs as the consequence of this line, once the line has
                                      // been used in the conversation.
                                      ValyrianThiefMissionBehavior.StartFight();
                                  });
            // Entered from the standing token; this line also starts the fight, then hands the
            // player the end_or_question choice.
            starter.AddDialogLine("thief_talk_to_player7",
                                  "standing",
                                  "end_or_question",
                                  "{=maegor15}I believe that anyone can claim to be of your standing, sir.",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_thief" && ValyrianThiefMissionBehavior.wantsQuest,
                                  () => {
                                      ValyrianThiefMissionBehavior.StartFight();
                                  });
            // Asking where the thief was leads back to stole_it, which ends in the same fight.
            starter.AddPlayerLine("thief_talk_to_player8",
                                  "end_or_question",
                                  "stole_it",
                                  "{=maegor16}Where were you yesterday afternoon?",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_thief" && ValyrianThiefMissionBehavior.wantsQuest,
                                  null);
            // Calling him a thief leads to draw_sword, another path that ends in StartFight.
            starter.AddPlayerLine("thief_talk_to_player9",
                                  "end_or_question",
                                  "draw_sword",
                                  "{=maegor17}Claims can be claimed, if you so choose it. Draw your sword, thief!",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_thief" && ValyrianThiefMissionBehavior.wantsQuest,
                                  null);
            starter.AddDialogLine("thief_talk_to_player10",
                                  "draw_sword",
                                  "end",
                                  "{=maegor18}Thief? The old man? That is what you are going to fight me over?",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_thief" && ValyrianThiefMissionBehavior.wantsQuest,
                                  () => {
                                      ValyrianThiefMissionBehavior.StartFight();
                                  });
            // Only the character id is checked, so when wantsQuest is false this is the only thief
            // line whose condition holds at start; he ends the talk with one remark.
            starter.AddDialogLine("thief_talk_to_player_no_quest",
                                  "start",
                                  "end",
                                  "{=maegor19}Aegon is a pretender, he doesn't even have a dragon.",
                                  () => CharacterObject.OneToOneConversationCharacter.StringId == "valyrian_thief",
                                  null);
        }

        /// <summary>
        /// Nothing is saved here: the quest flags are static members of
        /// ValyrianThiefMissionBehavior, and both characters are looked up again on each session
        /// launch.
        /// </summary>
        public override void SyncData(IDataStore dataStore) { }
    }
}
