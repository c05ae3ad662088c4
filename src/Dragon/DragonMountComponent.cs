/*
 * Counts the hits a moving dragon mount takes and, on every tenth counted hit, plays a reaction
 * action on the mount and its rider. AIDragon.Initialize attaches one to each tracked mount.
 */
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace ROT.Dragon
{
    public class DragonMountComponent : AgentComponent
    {
        /// <summary>
        /// Hits counted since the last reaction; hits taken while slow or during the strike action
        /// neither count nor reset it.
        /// </summary>
        private int numOfHits = 0;
        protected readonly Agent currentAgent;
        public DragonMountComponent(Agent agent) : base(agent)
        {
            this.currentAgent = agent;
        }

        public override void OnHit(Agent affectorAgent, int damage, in MissionWeapon affectorWeapon)
        {
            base.OnHit(affectorAgent, damage, affectorWeapon);
            // Hits count only while the mount is alive, not in act_dragon_strike_front, and moving
            // at 0.5 or faster.
            if (currentAgent.Health > 0f && currentAgent.GetCurrentAction(0).Name != "act_dragon_strike_front")
            {
                if (currentAgent.MovementVelocity.Length >= 0.5f)
                {
                    this.numOfHits++;
                    // On the tenth counted hit the counter goes back to 0 and fireActions[10]
                    // plays on the rider, if there is one, and on the mount.
                    if (this.numOfHits >= 10)
                    {
                        this.numOfHits = 0;
                        if (currentAgent.RiderAgent != null)
                        {
                            currentAgent.RiderAgent.SetActionChannel(0, MissionBehaviors.ROTDragonMissionBehavior.fireActions[10], false, 0ul, 0f, 1f, -0.2f, 0.4f, 0f, false, -0.2f, 0, true);
                        }
                        currentAgent.SetActionChannel(0, MissionBehaviors.ROTDragonMissionBehavior.fireActions[10], false, 0ul, 0f, 1f, -0.2f, 0.4f, 0f, false, -0.2f, 0, true);
                    }
                }
            }
        }
    }
}
