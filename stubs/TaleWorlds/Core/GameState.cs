// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.Core
{
    public abstract class GameState
    {
        private readonly List<IGameStateListener> _listeners = new List<IGameStateListener>();
        private bool _isActive;

        public GameStateManager GameStateManager { get; internal set; }

        public void RegisterListener(IGameStateListener listener)
        {
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        internal void HandleInitialize()
        {
            foreach (IGameStateListener listener in _listeners.ToArray())
            {
                listener.OnInitialize();
            }
        }

        internal void HandleActivate()
        {
            if (_isActive)
            {
                return;
            }
            _isActive = true;
            foreach (IGameStateListener listener in _listeners.ToArray())
            {
                listener.OnActivate();
            }
            OnActivate();
        }

        protected virtual void OnActivate()
        {
        }

        internal void HandleDeactivate()
        {
            if (!_isActive)
            {
                return;
            }
            _isActive = false;
            foreach (IGameStateListener listener in _listeners.ToArray())
            {
                listener.OnDeactivate();
            }
        }

        internal void HandleFinalize()
        {
            foreach (IGameStateListener listener in _listeners.ToArray())
            {
                listener.OnFinalize();
            }
            _listeners.Clear();
        }
    }
}
