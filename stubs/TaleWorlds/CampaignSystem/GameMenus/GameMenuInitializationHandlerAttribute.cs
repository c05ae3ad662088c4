// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.CampaignSystem.GameMenus
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class GameMenuInitializationHandlerAttribute : Attribute
    {
        public GameMenuInitializationHandlerAttribute(string menuId)
        {
            MenuId = menuId;
        }

        public string MenuId { get; }
    }
}
