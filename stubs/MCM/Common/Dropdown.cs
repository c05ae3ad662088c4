// Small replacement for MCM's settings API: a list of choices with one selected.
using System.Collections.Generic;

namespace MCM.Common
{
    /// <summary>
    /// A list with one selected item, whose index is kept in range: for example, 7 on three items
    /// becomes 2.
    /// </summary>
    public class Dropdown<T> : List<T>
    {
        private int _selectedIndex;

        public Dropdown(IEnumerable<T> values, int selectedIndex) : base(values)
        {
            SelectedIndex = selectedIndex;
        }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set => _selectedIndex = Count == 0 ? 0 : value < 0 ? 0 : value >= Count ? Count - 1 : value;
        }

        public T SelectedValue
        {
            get => Count == 0 ? default : this[SelectedIndex];
            set
            {
                int index = IndexOf(value);
                if (index >= 0)
                {
                    SelectedIndex = index;
                }
            }
        }
    }
}
