// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.Library;

namespace TaleWorlds.Core.ViewModelCollection.Information
{
    public class PropertyBasedTooltipVM : ViewModel
    {
        public List<KeyValuePair<string, string>> TooltipPropertyList { get; } = new List<KeyValuePair<string, string>>();

        public void AddProperty(string definition, string value)
        {
            TooltipPropertyList.Add(new KeyValuePair<string, string>(definition, value));
        }
    }
}
