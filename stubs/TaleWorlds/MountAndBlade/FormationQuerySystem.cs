// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Engine;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    public class FormationQuerySystem
    {
        public FormationQuerySystem(Formation formation)
        {
            Formation = formation;
        }

        public Formation Formation { get; }

        /// <summary>
        /// Gives the mean unit position, not the game's median; an empty formation gives the
        /// origin.
        /// </summary>
        public WorldPosition MedianPosition
        {
            get
            {
                float x = 0f;
                float y = 0f;
                float z = 0f;
                int count = Formation.Units.Count;
                foreach (Agent unit in Formation.Units)
                {
                    x += unit.Position.x;
                    y += unit.Position.y;
                    z += unit.Position.z;
                }
                Vec3 position = count > 0 ? new Vec3(x / count, y / count, z / count) : Vec3.Zero;
                return new WorldPosition(Formation.Team?.Mission?.Scene, position);
            }
        }
    }
}
