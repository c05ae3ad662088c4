// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.InputSystem
{
    public enum InputKey
    {
        Invalid = -1,
        Escape = 1,
        Enter = 28,
        Q = 16,
        F = 33,
        Comma = 51,
        Space = 57,
        NumpadPlus = 78,
        ControllerLBumper = 248,
        ControllerRDown = 244
    }
}
