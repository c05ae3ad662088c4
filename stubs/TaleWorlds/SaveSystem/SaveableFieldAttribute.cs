// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.SaveSystem
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SaveableFieldAttribute : Attribute
    {
        public SaveableFieldAttribute(int localSaveId)
        {
            LocalSaveId = (short)localSaveId;
        }

        public short LocalSaveId { get; }
    }
}
