/*
 * After deployment, attaches an ExtraChariotComponent to every non-human agent whose monster usage
 * is "chariot".
 */
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace ROT.MissionBehaviors
{
    public class ChariotMissionBehavior : MissionLogic
    {
        public override void OnMissionTick(float dt)
        {
            if (Game.Current?.CurrentState != Game.State.Running || Mission.Current?.Scene == null || Mission.Current.MainAgent == null) return;
        }

        public override void OnDeploymentFinished()
        {
            base.OnDeploymentFinished();
            // ToList takes a snapshot of the agents before any component is added.
            foreach (var item in Mission.Current.Agents.Where(a => !a.IsHuman && a.Monster.MonsterUsage == "chariot").ToList())
            {
                item.AddComponent(new ExtraChariotComponent(item));
            }
        }
    }
}
