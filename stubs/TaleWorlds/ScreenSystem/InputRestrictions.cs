// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.ScreenSystem
{
    public class InputRestrictions
    {
        public bool IsRestricted { get; private set; }

        public void SetInputRestrictions()
        {
            IsRestricted = true;
        }

        public void ResetInputRestrictions()
        {
            IsRestricted = false;
        }
    }
}
