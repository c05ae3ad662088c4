// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TaleWorlds.ScreenSystem;

namespace TaleWorlds.Core
{
    public class GameStateManager
    {
        private readonly List<GameState> _states = new List<GameState>();
        private readonly List<object> _activeStateDisableRequests = new List<object>();
        private readonly Dictionary<GameState, object> _screens = new Dictionary<GameState, object>();

        public static GameStateManager Current { get; set; }

        public GameState ActiveState => _states.Count > 0 ? _states[_states.Count - 1] : null;

        public T CreateState<T>(params object[] parameters) where T : GameState
        {
            T state = (T)Activator.CreateInstance(typeof(T), parameters);
            state.GameStateManager = this;
            return state;
        }

        public void PushState(GameState gameState, int level = 0)
        {
            gameState.GameStateManager = this;
            ActiveState?.HandleDeactivate();
            _states.Add(gameState);
            CreateScreenFor(gameState);
            gameState.HandleInitialize();
            gameState.HandleActivate();
        }

        public void PopState(int level = 0)
        {
            GameState state = ActiveState;
            if (state == null)
            {
                return;
            }
            state.HandleDeactivate();
            state.HandleFinalize();
            _states.RemoveAt(_states.Count - 1);
            if (_screens.TryGetValue(state, out object screen))
            {
                _screens.Remove(state);
                if (screen is ScreenBase screenBase && ScreenManager.TopScreen == screenBase)
                {
                    ScreenManager.PopScreen();
                }
            }
            ActiveState?.HandleActivate();
        }

        public void RegisterActiveStateDisableRequest(object requestingInstance)
        {
            if (!_activeStateDisableRequests.Contains(requestingInstance))
            {
                _activeStateDisableRequests.Add(requestingInstance);
            }
        }

        public void UnregisterActiveStateDisableRequest(object requestingInstance)
        {
            _activeStateDisableRequests.Remove(requestingInstance);
        }

        // As the host does, builds the screen whose GameStateScreen attribute names the state's type.
        private void CreateScreenFor(GameState gameState)
        {
            Type stateType = gameState.GetType();
            string hostAssembly = typeof(GameState).Assembly.GetName().Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetName().Name != hostAssembly && assembly.GetReferencedAssemblies().All(a => a.Name != hostAssembly))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types)
                {
                    foreach (CustomAttributeData attribute in SafeAttributes(type))
                    {
                        if (attribute.AttributeType.Name == "GameStateScreenAttribute"
                            && attribute.ConstructorArguments.Any(a => a.Value as Type == stateType))
                        {
                            ConstructorInfo ctor = type.GetConstructors().FirstOrDefault(c =>
                                c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsAssignableFrom(stateType));
                            if (ctor != null)
                            {
                                object screen = ctor.Invoke(new object[] { gameState });
                                _screens[gameState] = screen;
                                if (screen is ScreenBase screenBase)
                                {
                                    ScreenManager.PushScreen(screenBase);
                                }
                                return;
                            }
                        }
                    }
                }
            }
        }

        private static IList<CustomAttributeData> SafeAttributes(Type type)
        {
            try
            {
                return type.GetCustomAttributesData();
            }
            catch (Exception)
            {
                return new CustomAttributeData[0];
            }
        }
    }
}
