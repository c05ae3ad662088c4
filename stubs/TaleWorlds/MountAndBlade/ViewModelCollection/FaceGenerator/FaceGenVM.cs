// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core.ViewModelCollection.Selector;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade.ViewModelCollection.FaceGenerator
{
    public class FaceGenVM : ViewModel
    {
        private SelectorVM<SelectorItemVM> _raceSelector;

        public bool CanChangeRace { get; set; } = true;

        public SelectorVM<SelectorItemVM> RaceSelector
        {
            get => _raceSelector;
            set
            {
                if (value != _raceSelector)
                {
                    _raceSelector = value;
                }
            }
        }
    }
}
