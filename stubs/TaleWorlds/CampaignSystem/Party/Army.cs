// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Party
{
    public class Army
    {
        public enum ArmyTypes
        {
            Besieger,
            Raider,
            Defender,
            Patrolling,
            NumberOfArmyTypes
        }

        public Army(Kingdom kingdom, MobileParty leaderParty, ArmyTypes armyType)
        {
            Kingdom = kingdom;
            LeaderParty = leaderParty;
            ArmyType = armyType;
            Parties.Add(leaderParty);
        }

        public Kingdom Kingdom { get; }

        public MobileParty LeaderParty { get; }

        public ArmyTypes ArmyType { get; set; }

        public Settlement AiBehaviorObject { get; set; }

        public float Cohesion { get; set; } = 100f;

        public List<MobileParty> Parties { get; } = new List<MobileParty>();

        public int TotalManCount => Parties.Sum(p => p.MemberRoster.TotalManCount);
    }
}
