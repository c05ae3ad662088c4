// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade.Source.Missions
{
    public class CaravanBattleMissionHandler : MissionLogic
    {
        public CaravanBattleMissionHandler(int unitCount, bool isCamelCulture, bool isCaravan)
        {
            UnitCount = unitCount;
            IsCamelCulture = isCamelCulture;
            IsCaravan = isCaravan;
        }

        public int UnitCount { get; }

        public bool IsCamelCulture { get; }

        public bool IsCaravan { get; }

        public bool CaravanSpawned { get; private set; }

        public override void AfterStart()
        {
            base.AfterStart();
            // No troops spawn here; the stub only sets the flag, while the game's handler spawns
            // the caravan.
            CaravanSpawned = true;
            System.Console.WriteLine("[mission] caravan of " + UnitCount + " spawned in " + Mission?.SceneName);
        }
    }
}
