/*
 * Registers two console verbs. Recruit has a mobile party's leader take the volunteers of a
 * settlement's notables through the campaign's recruitment behaviour, then prints the party's
 * roster. Speak opens a campaign conversation between the player and an agent of the running
 * mission. Both resolve their arguments first and throw before changing anything when a party,
 * settlement, mission or agent cannot be found.
 */
using System;
using System.Linq;
using SandBox.Conversation;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.MountAndBlade;

namespace Launcher
{
    // Recruiting volunteers from a settlement's notables, and speaking to an agent in a mission.
    public partial class Verbs
    {
        private void AddFlowVerbs()
        {
            // The settlement id is optional, and a null id lets Recruit fall back to the party's
            // current settlement.
            Add("recruit", "recruit <party or hero id> [settlement id]: the party's leader recruits the volunteers of the settlement's notables (where the party is, by default)", a => Recruit(a[0], a.Length > 1 ? a[1] : null));
            Add("speak", "speak <agent index>: the player's agent speaks to an agent of the mission (e.g. a workshop worker)", a => Speak(int.Parse(a[0])));
        }

        private static void Recruit(string partyId, string settlementId)
        {
            MobileParty party = FindParty(partyId);
            // With no id given, a party out on the map has no CurrentSettlement, so the throw
            // stops the verb before the recruitment behaviour is called.
            Settlement settlement = settlementId != null ? FindSettlement(settlementId) : party.CurrentSettlement ?? throw new ArgumentException(party.Name + " is in no settlement; name one");
            Campaign.Current.GetCampaignBehavior<RecruitmentCampaignBehavior>().RecruitVolunteers(party, settlement);
            Console.WriteLine("[recruit] " + party.Name + ": " + string.Join(", ", party.MemberRoster.GetTroopRoster().Select(e => e.Number + " " + e.Character.Name)));
        }

        private static void Speak(int index)
        {
            Mission mission = Mission.Current ?? throw new InvalidOperationException("no mission");
            Agent agent = mission.FindAgentWithIndex(index) ?? throw new ArgumentException("no agent " + index);
            // The agent is stored before the conversation opens. The cast on the next line throws
            // if the agent's character is not a CharacterObject.
            ConversationMission.OneToOneConversationAgent = agent;
            CampaignMapConversation.OpenConversation(new ConversationCharacterData(CharacterObject.PlayerCharacter, PartyBase.MainParty), new ConversationCharacterData((CharacterObject)agent.Character));
        }
    }
}
