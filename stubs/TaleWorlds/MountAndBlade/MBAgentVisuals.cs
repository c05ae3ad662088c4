// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Engine;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    // An agent's visuals hold the agent's frame in their entity; an entity added as a child
    // follows it.
    public class MBAgentVisuals
    {
        private readonly Skeleton _skeleton = new Skeleton();
        private readonly GameEntity _entity;

        public MBAgentVisuals(Scene scene)
        {
            _entity = new GameEntity(scene, "agent_visuals");
            _entity.Skeleton = _skeleton;
        }

        public Skeleton GetSkeleton()
        {
            return _skeleton;
        }

        public GameEntity GetEntity()
        {
            return _entity;
        }

        public MatrixFrame GetFrame()
        {
            return _entity.GetFrame();
        }

        public void SetFrame(ref MatrixFrame frame)
        {
            _entity.SetFrame(ref frame);
        }

        public void AddChildEntity(GameEntity entity)
        {
            _entity.AddChild(entity);
        }

        public void RemoveChildEntity(GameEntity entity, int removeReason = 0)
        {
            _entity.RemoveChild(entity, false, false, false, removeReason);
        }

        public void Reset()
        {
            foreach (GameEntity child in _entity.GetChildren())
            {
                RemoveChildEntity(child);
            }
        }
    }
}
