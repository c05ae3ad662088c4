// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.GauntletUI
{
    public class UIContext
    {
        private readonly Dictionary<string, Brush> _brushes = new Dictionary<string, Brush>();

        public Brush GetBrush(string name)
        {
            if (!_brushes.TryGetValue(name, out Brush brush))
            {
                brush = new Brush(name);
                _brushes.Add(name, brush);
            }
            return brush;
        }
    }
}
