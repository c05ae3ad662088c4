// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.SaveSystem
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SaveablePropertyAttribute : Attribute
    {
        public SaveablePropertyAttribute(int localSaveId)
        {
            LocalSaveId = (short)localSaveId;
        }

        public short LocalSaveId { get; }
    }
}
