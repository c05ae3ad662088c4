// Small replacement for MCM's settings API: the group a setting is shown in.
using System;

namespace MCM.Abstractions.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class SettingPropertyGroupAttribute : Attribute
    {
        public SettingPropertyGroupAttribute(string groupName)
        {
            GroupName = groupName;
        }

        public string GroupName { get; }

        public int GroupOrder { get; set; }
    }
}
