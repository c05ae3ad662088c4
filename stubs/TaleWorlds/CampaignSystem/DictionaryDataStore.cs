// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.CampaignSystem
{
    public class DictionaryDataStore : IDataStore
    {
        private readonly Dictionary<string, object> _values;

        public DictionaryDataStore(Dictionary<string, object> values, bool isSaving)
        {
            _values = values;
            IsSaving = isSaving;
        }

        public bool IsSaving { get; }

        public bool IsLoading => !IsSaving;

        public bool SyncData<T>(string key, ref T data)
        {
            if (IsSaving)
            {
                _values[key] = data;
                return true;
            }
            if (_values.TryGetValue(key, out object value) && (value is T || value == null))
            {
                data = (T)value;
                return true;
            }
            return false;
        }
    }
}
