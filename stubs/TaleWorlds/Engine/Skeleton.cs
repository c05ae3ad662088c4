// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.Library;

namespace TaleWorlds.Engine
{
    public class Skeleton
    {
        private readonly Dictionary<int, MatrixFrame> _localFrames = new Dictionary<int, MatrixFrame>();
        private readonly Dictionary<int, MatrixFrame> _entitialFrames = new Dictionary<int, MatrixFrame>();
        private readonly Dictionary<int, List<GameEntityComponent>> _boneComponents = new Dictionary<int, List<GameEntityComponent>>();
        private readonly List<string> _boneNames = new List<string>();

        public MatrixFrame GetBoneEntitialFrame(int boneIndex)
        {
            return _entitialFrames.TryGetValue(boneIndex, out MatrixFrame frame) ? frame : MatrixFrame.Identity;
        }

        public MatrixFrame GetBoneEntitialFrameWithName(string boneName)
        {
            int index = _boneNames.IndexOf(boneName);
            if (index < 0)
            {
                _boneNames.Add(boneName);
                index = _boneNames.Count - 1;
            }
            return GetBoneEntitialFrame(index);
        }

        public void SetBoneLocalFrame(int boneIndex, MatrixFrame localFrame)
        {
            _localFrames[boneIndex] = localFrame;
        }

        /// <summary>
        /// Each local frame is copied unchanged, so bones are not combined with their parent bones
        /// as the engine does.
        /// </summary>
        public void UpdateEntitialFramesFromLocalFrames()
        {
            foreach (KeyValuePair<int, MatrixFrame> frame in _localFrames)
            {
                _entitialFrames[frame.Key] = frame.Value;
            }
        }

        public void AddComponentToBone(int boneIndex, GameEntityComponent component)
        {
            if (!_boneComponents.TryGetValue(boneIndex, out List<GameEntityComponent> components))
            {
                components = new List<GameEntityComponent>();
                _boneComponents[boneIndex] = components;
            }
            components.Add(component);
        }

        public void RemoveBoneComponent(int boneIndex, GameEntityComponent component)
        {
            if (_boneComponents.TryGetValue(boneIndex, out List<GameEntityComponent> components))
            {
                components.Remove(component);
            }
        }
    }
}
