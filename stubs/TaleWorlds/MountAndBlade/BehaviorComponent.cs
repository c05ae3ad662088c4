// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Localization;

namespace TaleWorlds.MountAndBlade
{
    public abstract class BehaviorComponent
    {
        protected BehaviorComponent(Formation formation)
        {
            Formation = formation;
        }

        public Formation Formation { get; }

        public virtual TextObject GetBehaviorString()
        {
            return new TextObject(GetType().Name.Replace("Behavior", "").ToUpperInvariant());
        }

        internal void OnBehaviorActivated()
        {
            InformSergeantPlayer();
        }

        protected void InformSergeantPlayer()
        {
            if (Formation?.Team != null && Formation.Team.IsPlayerSergeant)
            {
                // This stub prints to the console; the game shows the player an in-game message.
                System.Console.WriteLine("[orders] " + Formation.PhysicalClass + ": " + GetBehaviorString());
            }
        }
    }
}
