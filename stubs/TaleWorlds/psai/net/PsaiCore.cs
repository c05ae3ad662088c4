// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace psai.net
{
    public class PsaiCore
    {
        private static PsaiCore _instance;

        public static PsaiCore Instance => _instance ?? (_instance = new PsaiCore());

        public string SoundtrackPath { get; private set; }
        public int MenuThemeId { get; private set; } = -1;
        private int _currentSegmentId = -1;

        public void LoadSoundtrackFromProjectFile(string path)
        {
            SoundtrackPath = path;
            Console.WriteLine("[music] soundtrack " + path);
        }

        public void PlaySegment(int segmentId)
        {
            _currentSegmentId = segmentId;
            Console.WriteLine("[music] segment " + segmentId);
        }

        public int GetCurrentSegmentId()
        {
            return _currentSegmentId;
        }

        /// <summary>
        /// This stub ignores the flag and clears the segment at once, unlike psai, which fades out
        /// unless stopping immediately.
        /// </summary>
        public void StopMusic(bool immediately)
        {
            _currentSegmentId = -1;
        }

        public void MenuModeEnter(int menuThemeId, float menuIntensity)
        {
            MenuThemeId = menuThemeId;
            Console.WriteLine("[music] menu theme " + menuThemeId);
        }
    }
}
