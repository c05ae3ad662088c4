// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.Engine;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    public class MBAgentVisuals
    {
        private readonly Skeleton _skeleton = new Skeleton();
        private readonly GameEntity _entity;
        private readonly List<GameEntity> _childEntities = new List<GameEntity>();

        public MBAgentVisuals(Scene scene)
        {
            _entity = new GameEntity(scene, "agent_visuals");
            _entity.Skeleton = _skeleton;
        }

        public IReadOnlyList<GameEntity> ChildEntities => _childEntities;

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
            if (entity != null && !_childEntities.Contains(entity))
            {
                _childEntities.Add(entity);
            }
        }

        public void RemoveChildEntity(GameEntity entity, int removeReason = 0)
        {
            _childEntities.Remove(entity);
        }

        public void Reset()
        {
            _childEntities.Clear();
        }
    }
}
