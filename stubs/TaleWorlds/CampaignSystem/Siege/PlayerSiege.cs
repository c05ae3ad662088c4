// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.Siege
{
    public static class PlayerSiege
    {
        public static BattleSideEnum PlayerSide { get; private set; } = BattleSideEnum.None;

        public static Settlement BesiegedSettlement { get; private set; }

        public static bool IsSiegeMissionStarted { get; private set; }

        public static void StartPlayerSiege(BattleSideEnum playerSide, bool isSimulation = false, Settlement settlement = null)
        {
            PlayerSide = playerSide;
            BesiegedSettlement = settlement;
        }

        public static void StartSiegePreparation()
        {
            if (BesiegedSettlement?.SiegeEvent != null)
            {
                BesiegedSettlement.SiegeEvent.BesiegerCamp.IsPreparationComplete = false;
            }
        }

        public static void StartSiegeMission(Settlement settlement = null)
        {
            BesiegedSettlement = settlement ?? BesiegedSettlement;
            IsSiegeMissionStarted = true;
        }

        public static void ClosePlayerSiege()
        {
            PlayerSide = BattleSideEnum.None;
            BesiegedSettlement = null;
            IsSiegeMissionStarted = false;
        }
    }
}
