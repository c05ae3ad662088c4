// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core
{
    public class Timer
    {
        private readonly float _duration;
        private readonly bool _autoReset;
        private float _startTime;

        public Timer(float gameTime, float duration, bool autoReset = true)
        {
            _startTime = gameTime;
            _duration = duration;
            _autoReset = autoReset;
        }

        public bool Check(float gameTime)
        {
            if (gameTime - _startTime < _duration)
            {
                return false;
            }
            if (_autoReset)
            {
                _startTime = gameTime;
            }
            return true;
        }
    }
}
