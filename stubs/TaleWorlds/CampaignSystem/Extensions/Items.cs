// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem.Extensions
{
    public static class Items
    {
        public static MBReadOnlyList<ItemObject> All => MBObjectManager.Instance.GetObjectTypeList<ItemObject>();
    }
}
