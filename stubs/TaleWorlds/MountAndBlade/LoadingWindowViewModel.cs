// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    public class LoadingWindowViewModel : ViewModel
    {
        private readonly Action<bool, int> _handleSPPartialLoading;
        private readonly int _totalGenericImageCount;
        private int _currentImage;
        private string _loadingImageName;

        public LoadingWindowViewModel(Action<bool, int> handleSPPartialLoading, int totalGenericImageCount = 0)
        {
            _handleSPPartialLoading = handleSPPartialLoading;
            _totalGenericImageCount = totalGenericImageCount;
        }

        [DataSourceProperty]
        public string LoadingImageName
        {
            get => _loadingImageName;
            set
            {
                if (value != _loadingImageName)
                {
                    _loadingImageName = value;
                    OnPropertyChanged(nameof(LoadingImageName));
                }
            }
        }

        public void SetNextGenericImage()
        {
            int previous = _currentImage;
            _currentImage = _totalGenericImageCount > 0 ? previous % _totalGenericImageCount + 1 : 1;
            _handleSPPartialLoading?.Invoke(false, previous);
            _handleSPPartialLoading?.Invoke(true, _currentImage);
            LoadingImageName = "loading_" + _currentImage.ToString("00");
        }
    }
}
