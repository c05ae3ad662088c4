// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.ObjectSystem
{
    public struct MBGUID
    {
        public MBGUID(uint internalValue)
        {
            InternalValue = internalValue;
        }

        public uint InternalValue { get; }

        public override string ToString()
        {
            return InternalValue.ToString();
        }
    }
}
