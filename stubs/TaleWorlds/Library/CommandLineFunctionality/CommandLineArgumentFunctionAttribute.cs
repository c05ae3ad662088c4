// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.Library.CommandLineFunctionality
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandLineArgumentFunctionAttribute : Attribute
    {
        public CommandLineArgumentFunctionAttribute(string name, string parentName)
        {
            Name = name;
            ParentName = parentName;
        }

        public string Name { get; }
        public string ParentName { get; }
    }
}
