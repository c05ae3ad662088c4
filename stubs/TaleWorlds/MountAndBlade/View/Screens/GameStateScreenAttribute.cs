// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.MountAndBlade.View.Screens
{
    [AttributeUsage(AttributeTargets.Class)]
    public class GameStateScreenAttribute : Attribute
    {
        public GameStateScreenAttribute(Type gameStateType)
        {
            GameStateType = gameStateType;
        }

        public Type GameStateType { get; }
    }
}
