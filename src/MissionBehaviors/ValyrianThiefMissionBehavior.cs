/*
 * Stages a fight between the player's team and Valyrian thieves near the player, tracked through
 * static flags that keep their values across missions. StartFight sets startFight, takes the
 * player team's active agents as one side and thieves within 10 units as the other, then starts a
 * custom fight. The fight's result callback ends the mission, grants one dragon_red item on a win,
 * and clears questAllowed in both cases. OnEndMission reports the item and resets hasPlayerWon.
 */
using System.Collections.Generic;
using SandBox.Missions.MissionLogics;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Quests;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.LinQuick;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ObjectSystem;

namespace ROT.MissionBehaviors
{
    class ValyrianThiefMissionBehavior : MissionBehavior
    {
        /// <summary>
        /// Static fields keep their values across missions until code resets them.
        /// </summary>
        public static bool hasTalkedToBeggar = false;
        public static bool startFight = false;
        public static bool wantsQuest = false;
        private static bool hasPlayerWon = false;
        public static bool questAllowed = true;
        public override MissionBehaviorType BehaviorType => MissionBehaviorType.Other;

        public static void StartFight()
        {
            ValyrianThiefMissionBehavior.startFight = true;
            List<Agent> thieves = new List<Agent>();
            List<Agent> playerAgents = new List<Agent>();
            foreach (Agent activeAgent in Mission.Current.PlayerTeam.ActiveAgents)
            {
                playerAgents.Add(activeAgent);
            }
            foreach (Agent nearbyAgent in Mission.Current.GetNearbyAgents(Agent.Main.Position.AsVec2, 10f, new MBList<Agent>()))
            {
                if (nearbyAgent.Character.StringId == "valyrian_thief")
                {
                    thieves.Add(nearbyAgent);
                }
                else
                {
                    // Scanning stops at the first non-thief agent met once the thieves already
                    // number one more than the player's active agents; any thieves after that
                    // agent are skipped.
                    if (thieves.Count == Mission.Current.PlayerTeam.ActiveAgents.Count + 1)
                    {
                        break;
                    }
                }
            }
            Mission.Current.GetMissionBehavior<MissionFightHandler>().StartCustomFight(playerAgents, thieves, false, false, delegate(bool isPlayerSideWon)
            {
                ItemObject redDragon = MBObjectManager.Instance.GetObject<ItemObject>("dragon_red");
                Mission.Current.EndMission();
                if (isPlayerSideWon)
                {
                    // Adds one red dragon only on a win; losing still forbids the quest.
                    MobileParty.MainParty.ItemRoster.AddToCounts(redDragon, 1);
                    ValyrianThiefMissionBehavior.hasPlayerWon = true;
                    ValyrianThiefMissionBehavior.questAllowed = false;
                }
                else
                {
                    ValyrianThiefMissionBehavior.questAllowed = false;
                }
            });
        }

        protected override void OnEndMission()
        {
            base.OnEndMission();
            if (ValyrianThiefMissionBehavior.hasPlayerWon)
            {
                InformationManager.DisplayMessage(new InformationMessage("Red Dragon added to Inventory"));
                // Reset so the message shows once per win.
                ValyrianThiefMissionBehavior.hasPlayerWon = false;
            }
        }
    }
}
