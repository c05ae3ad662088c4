// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace SandBox.View.Map
{
    public class MapNotificationView
    {
    }
}
