// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.ScreenSystem
{
    public class ScreenBase
    {
        private readonly List<ScreenLayer> _layers = new List<ScreenLayer>();

        public IReadOnlyList<ScreenLayer> Layers => _layers;

        public void AddLayer(ScreenLayer layer)
        {
            if (!_layers.Contains(layer))
            {
                _layers.Add(layer);
            }
        }

        public void RemoveLayer(ScreenLayer layer)
        {
            _layers.Remove(layer);
            ScreenManager.TryLoseFocus(layer);
        }

        internal void FrameTick(float dt)
        {
            OnFrameTick(dt);
        }

        protected virtual void OnFrameTick(float dt)
        {
        }
    }
}
