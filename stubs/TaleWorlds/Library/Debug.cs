// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.Library
{
    public static class Debug
    {
        public static void Print(string message)
        {
            Console.WriteLine(message);
        }

        public static void FailedAssert(string message, string callerFile = "", string callerMethod = "", int callerLine = 0)
        {
            Console.WriteLine("Assert failed: " + message + " (" + callerMethod + ")");
        }
    }
}
