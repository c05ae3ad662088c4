// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.InputSystem
{
    public static class Input
    {
        private static readonly HashSet<InputKey> Down = new HashSet<InputKey>();
        private static readonly HashSet<InputKey> Pressed = new HashSet<InputKey>();
        private static readonly HashSet<InputKey> Released = new HashSet<InputKey>();

        public static bool IsKeyDown(InputKey key)
        {
            return Down.Contains(key);
        }

        public static bool IsKeyPressed(InputKey key)
        {
            return Pressed.Contains(key);
        }

        public static bool IsKeyReleased(InputKey key)
        {
            return Released.Contains(key);
        }

        // The launcher presses and releases keys; a press or release lasts until the frame ends.
        public static void PressKey(InputKey key)
        {
            if (Down.Add(key))
            {
                Pressed.Add(key);
            }
        }

        public static void ReleaseKey(InputKey key)
        {
            if (Down.Remove(key))
            {
                Released.Add(key);
            }
        }

        public static void EndFrame()
        {
            Pressed.Clear();
            Released.Clear();
        }
    }
}
