// Small replacement for MCM's settings API: the one shared settings object of each settings type.
namespace MCM.Abstractions.Base.Global
{
    public abstract class GlobalSettings : BaseSettings
    {
    }

    public abstract class GlobalSettings<T> : GlobalSettings where T : GlobalSettings, new()
    {
        private static readonly object Lock = new object();
        private static T _instance;

        // Created on first use with its property initialisers, then overlaid with the saved file.
        public static T Instance
        {
            get
            {
                lock (Lock)
                {
                    if (_instance == null)
                    {
                        T settings = new T();
                        settings.Load();
                        _instance = settings;
                    }
                    return _instance;
                }
            }
        }
    }
}
