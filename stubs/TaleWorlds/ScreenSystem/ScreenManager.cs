// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;

namespace TaleWorlds.ScreenSystem
{
    public static class ScreenManager
    {
        private static readonly List<ScreenBase> _screens = new List<ScreenBase>();
        private static readonly List<GlobalLayer> _globalLayers = new List<GlobalLayer>();
        private static readonly HashSet<ScreenLayer> _suspendedLayers = new HashSet<ScreenLayer>();

        public static ScreenBase TopScreen => _screens.LastOrDefault();

        public static ScreenLayer FocusedLayer { get; private set; }

        /// <summary>
        /// This stub only appends the screen. The game's ScreenManager also initializes and
        /// activates it and deactivates the screen below. PopScreen here likewise runs no
        /// deactivation or finalization.
        /// </summary>
        public static void PushScreen(ScreenBase screen)
        {
            _screens.Add(screen);
        }

        public static void PopScreen()
        {
            if (_screens.Count > 0)
            {
                _screens.RemoveAt(_screens.Count - 1);
            }
        }

        public static void AddGlobalLayer(GlobalLayer layer, bool isFocusable)
        {
            if (!_globalLayers.Contains(layer))
            {
                _globalLayers.Add(layer);
            }
        }

        public static void SetSuspendLayer(ScreenLayer layer, bool isSuspended)
        {
            if (isSuspended)
            {
                _suspendedLayers.Add(layer);
            }
            else
            {
                _suspendedLayers.Remove(layer);
            }
        }

        public static void TrySetFocus(ScreenLayer layer)
        {
            if (layer != null && layer.IsFocusLayer && !_suspendedLayers.Contains(layer))
            {
                FocusedLayer = layer;
            }
        }

        public static void TryLoseFocus(ScreenLayer layer)
        {
            if (FocusedLayer == layer)
            {
                FocusedLayer = null;
            }
        }

        public static void Tick(float dt)
        {
            foreach (GlobalLayer layer in _globalLayers.ToList())
            {
                layer.EarlyTick(dt);
            }
            TopScreen?.FrameTick(dt);
            foreach (GlobalLayer layer in _globalLayers.ToList())
            {
                layer.LateTick(dt);
            }
        }
    }
}
