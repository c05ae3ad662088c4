// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.Engine;

namespace TaleWorlds.MountAndBlade
{
    public sealed class Module
    {
        private readonly List<InitialStateOption> _initialStateOptions = new List<InitialStateOption>();
        private readonly List<MBSubModuleBase> _subModules = new List<MBSubModuleBase>();
        private bool _splashScreenPlayed;

        public Module()
        {
            CurrentModule = this;
        }

        public static Module CurrentModule { get; private set; }

        public bool IsOnlyCoreContentEnabled { get; set; }

        public bool SplashScreenPlayed => _splashScreenPlayed;

        public IReadOnlyList<MBSubModuleBase> SubModules => _subModules;

        public void AddInitialStateOption(InitialStateOption initialStateOption)
        {
            _initialStateOptions.Add(initialStateOption);
        }

        public IEnumerable<InitialStateOption> GetInitialStateOptions()
        {
            return _initialStateOptions.OrderBy(o => o.OrderIndex).ToList();
        }

        public InitialStateOption GetInitialStateOptionWithId(string id)
        {
            return _initialStateOptions.FirstOrDefault(o => o.Id == id);
        }

        public void ExecuteInitialStateOptionWithId(string id)
        {
            GetInitialStateOptionWithId(id)?.DoAction();
        }

        public void LoadSubModule(MBSubModuleBase subModule)
        {
            _subModules.Add(subModule);
            subModule.OnSubModuleLoad();
        }

        public void SetInitialModuleScreenAsRootScreen()
        {
            foreach (MBSubModuleBase subModule in _subModules.ToList())
            {
                subModule.OnBeforeInitialModuleScreenSetAsRoot();
            }
            // The host plays its splash video unless a module marked it played.
            if (!_splashScreenPlayed)
            {
                // The stub only prints this line, while the game plays the splash video itself.
                Console.WriteLine("[splash] the host's splash video plays");
                _splashScreenPlayed = true;
            }
            // The initial screen starts the music manager and plays the menu music.
            if (!MBMusicManager.IsActive())
            {
                MBMusicManager.Create();
                MBMusicManager.Current.Initialize();
            }
            MBMusicManager.Current.ActivateMenuMode();
        }

        public void OnGameStart(Game game, IGameStarter gameStarter)
        {
            foreach (MBSubModuleBase subModule in _subModules.ToList())
            {
                subModule.OnGameStart(game, gameStarter);
            }
        }

        public void OnGameInitializationFinished(Game game, object starterObject)
        {
            foreach (MBSubModuleBase subModule in _subModules.ToList())
            {
                subModule.OnGameInitializationFinished(game);
            }
            foreach (MBSubModuleBase subModule in _subModules.ToList())
            {
                subModule.OnAfterGameInitializationFinished(game, starterObject);
            }
        }

        public void OnApplicationTick(float dt)
        {
            foreach (MBSubModuleBase subModule in _subModules.ToList())
            {
                subModule.OnApplicationTick(dt);
            }
        }
    }
}
