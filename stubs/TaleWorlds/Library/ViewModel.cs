// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TaleWorlds.Library
{
    public abstract class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void RefreshValues()
        {
        }

        public virtual void OnFinalize()
        {
        }

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The value is dropped here and only PropertyChanged is raised, while the game's ViewModel
        /// also passes the new value to its own value-carrying change event.
        /// </summary>
        public void OnPropertyChangedWithValue<T>(T value, [CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
