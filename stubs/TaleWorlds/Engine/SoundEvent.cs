// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using TaleWorlds.Library;

namespace TaleWorlds.Engine
{
    public class SoundEvent
    {
        private static readonly List<string> _eventNames = new List<string>();

        private SoundEvent(int soundId, Scene scene)
        {
            SoundId = soundId;
            Scene = scene;
        }

        public int SoundId { get; }

        public Scene Scene { get; }

        public Vec3 Position { get; private set; }

        public Vec3 MinMaxDistance { get; private set; }

        public bool IsPlaying { get; private set; }

        public static string GetEventNameFromId(int eventId)
        {
            return eventId >= 0 && eventId < _eventNames.Count ? _eventNames[eventId] : "";
        }

        public static int GetEventIdFromString(string eventName)
        {
            int index = _eventNames.IndexOf(eventName);
            if (index < 0)
            {
                _eventNames.Add(eventName);
                index = _eventNames.Count - 1;
            }
            return index;
        }

        public static SoundEvent CreateEvent(int soundCodeId, Scene scene)
        {
            return new SoundEvent(soundCodeId, scene);
        }

        /// <summary>
        /// Prints the event name instead of playing any audio.
        /// </summary>
        public static void PlaySound2D(int soundCodeId)
        {
            Console.WriteLine("[sound] " + GetEventNameFromId(soundCodeId));
        }

        public void SetEventMinMaxDistance(Vec3 minMaxDistance)
        {
            MinMaxDistance = minMaxDistance;
        }

        public void SetPosition(Vec3 vec)
        {
            Position = vec;
        }

        /// <summary>
        /// Only sets IsPlaying and prints the event name and position; no sound is played, unlike
        /// the engine.
        /// </summary>
        public bool Play()
        {
            IsPlaying = true;
            Console.WriteLine("[sound] " + GetEventNameFromId(SoundId) + " at " + Position);
            return true;
        }

        public bool PlayInPosition(Vec3 position)
        {
            Position = position;
            return Play();
        }

        public void Stop()
        {
            IsPlaying = false;
        }
    }
}
