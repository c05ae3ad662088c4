// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using SandBox.Conversation;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.AgentOrigins;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.CampaignSystem.Settlements.Workshops;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ObjectSystem;

namespace SandBox.CampaignBehaviors
{
    // Each town has a workshop of every workshop type, owned by its notable; the workshop's worker
    // stands in the town center and greets the player with the workshop conversation.
    public class WorkshopsCharactersCampaignBehavior : CampaignBehaviorBase
    {
        private readonly Dictionary<Agent, Workshop> _workshopOfAgent = new Dictionary<Agent, Workshop>();
        private readonly Dictionary<Workshop, LocationCharacter> _workers = new Dictionary<Workshop, LocationCharacter>();

        public override void RegisterEvents()
        {
            CampaignEvents.OnNewGameCreatedEvent.AddNonSerializedListener(this, OnNewGameCreated);
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);
            CampaignEvents.LocationCharactersAreReadyToSpawnEvent.AddNonSerializedListener(this, LocationCharactersAreReadyToSpawn);
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        private void OnNewGameCreated(CampaignGameStarter starter)
        {
            foreach (Settlement settlement in Settlement.All.Where(s => s.IsTown))
            {
                foreach (WorkshopType type in MBObjectManager.Instance.GetObjectTypeList<WorkshopType>())
                {
                    settlement.Town.Workshops.Add(new Workshop(settlement, "sp_workshop_" + type.StringId) { WorkshopType = type, Owner = settlement.Notables.FirstOrDefault() });
                }
            }
        }

        private void OnSessionLaunched(CampaignGameStarter starter)
        {
            starter.AddDialogLine("workshop_worker_start", "start", "shopworker_npc_player", "{=!}Welcome to the workshop.", () => IsTalkingToWorker(false), null);
            starter.AddDialogLine("workshop_worker_owner_start", "start", "player_options", "{=!}Welcome back, master.", () => IsTalkingToWorker(true), null);
            starter.AddPlayerLine("workshop_worker_leave", "shopworker_npc_player", "close_window", "{=!}Farewell.", null, null, 1);
            starter.AddPlayerLine("workshop_worker_owner_leave", "player_options", "close_window", "{=!}Farewell.", null, null, 1);
        }

        /// <summary>
        /// In this stub the free usable-point counts passed in are ignored, so each workshop's
        /// worker goes into the center whatever points are left. The game checks these counts
        /// before it places a character.
        /// </summary>
        private void LocationCharactersAreReadyToSpawn(Dictionary<string, int> unusedUsablePointCount)
        {
            Location center = Settlement.CurrentSettlement?.LocationComplex?.GetLocationWithId("center");
            foreach (Workshop workshop in Settlement.CurrentSettlement?.Town?.Workshops ?? new List<Workshop>())
            {
                CharacterObject worker = workshop.WorkshopType.Worker;
                if (center != null && worker != null && !_workers.ContainsKey(workshop))
                {
                    _workers[workshop] = new LocationCharacter(new AgentData(new SimpleAgentOrigin(worker)), agent => _workshopOfAgent[agent] = workshop,
                        workshop.Tag, true, LocationCharacter.CharacterRelations.Neutral, null, true);
                }

                if (center != null && worker != null && !center.GetCharacterList().Contains(_workers[workshop]))
                {
                    center.AddCharacter(_workers[workshop]);
                }
            }
        }

        private bool IsTalkingToWorker(bool ofPlayersWorkshop)
        {
            Agent agent = ConversationMission.OneToOneConversationAgent;
            Workshop workshop = agent?.Character == CharacterObject.OneToOneConversationCharacter ? FindCurrentWorkshop(agent) : null;
            return workshop != null && (workshop.Owner == Hero.MainHero) == ofPlayersWorkshop;
        }

        private Workshop FindCurrentWorkshop(Agent agent)
        {
            return agent != null && _workshopOfAgent.TryGetValue(agent, out Workshop workshop) ? workshop : null;
        }
    }
}
