// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace TaleWorlds.Core.ViewModelCollection.Selector
{
    public class SelectorVM<T> : ViewModel where T : ViewModel
    {
        private readonly Action<SelectorVM<T>> _onChange;
        private int _selectedIndex = -1;

        public SelectorVM(IEnumerable<string> list, int selectedIndex, Action<SelectorVM<T>> onChange)
        {
            _onChange = onChange;
            foreach (string item in list)
            {
                ItemList.Add((T)Activator.CreateInstance(typeof(T), new TextObject(item)));
            }
            SelectedIndex = selectedIndex;
        }

        public MBBindingList<T> ItemList { get; } = new MBBindingList<T>();

        public T SelectedItem => _selectedIndex >= 0 && _selectedIndex < ItemList.Count ? ItemList[_selectedIndex] : null;

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (value != _selectedIndex)
                {
                    _selectedIndex = value;
                    _onChange?.Invoke(this);
                }
            }
        }
    }
}
