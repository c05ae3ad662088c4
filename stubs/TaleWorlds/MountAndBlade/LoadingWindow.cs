// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.MountAndBlade
{
    // The loading window shown while a game or a mission loads; each showing picks its next image.
    public static class LoadingWindow
    {
        private static LoadingWindowViewModel _viewModel;

        public static void EnableGlobalLoadingWindow()
        {
            _viewModel = _viewModel ?? new LoadingWindowViewModel(null, 8);
            _viewModel.SetNextGenericImage();
            Console.WriteLine("[loading] " + _viewModel.LoadingImageName);
        }
    }
}
