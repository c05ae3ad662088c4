// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using SandBox.ViewModelCollection.Missions.NameMarker;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.View.MissionViews;

namespace SandBox.View.Missions
{
    // A town mission's name markers: one for each agent but the player's, its quest status read
    // after it is made, printed as the host shows it.
    public class MissionNameMarkerView : MissionView
    {
        private readonly Dictionary<Agent, MissionNameMarkerTargetVM> _markers = new Dictionary<Agent, MissionNameMarkerTargetVM>();

        public override void OnMissionTick(float dt)
        {
            foreach (Agent agent in Mission.Agents)
            {
                if (agent != Mission.MainAgent && agent.Character != null && !_markers.ContainsKey(agent))
                {
                    var marker = new MissionNameMarkerTargetVM(agent);
                    marker.UpdateQuestStatus();
                    _markers[agent] = marker;
                    Console.WriteLine("[name marker] " + agent.Character.Name + (marker.Quests.Count > 0 ? " (quest)" : ""));
                }
            }
        }
    }
}
