// Small replacement for MCM's settings API: the attributes that describe one setting each.
using System;

namespace MCM.Abstractions.Attributes.v2
{
    /// <summary>
    /// Attributes that only hold what the menu shows for a setting: its name, order, restart flag,
    /// hint, and range or format. BaseSettings.PressButton finds a button by this DisplayName with
    /// any leading "{=id}" prefix removed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public abstract class BaseSettingPropertyAttribute : Attribute
    {
        protected BaseSettingPropertyAttribute(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }

        public int Order { get; set; } = -1;

        public bool RequireRestart { get; set; } = true;

        public string HintText { get; set; } = string.Empty;
    }

    public sealed class SettingPropertyBoolAttribute : BaseSettingPropertyAttribute
    {
        public SettingPropertyBoolAttribute(string displayName) : base(displayName)
        {
        }

        public bool IsToggle { get; set; }
    }

    public sealed class SettingPropertyIntegerAttribute : BaseSettingPropertyAttribute
    {
        public SettingPropertyIntegerAttribute(string displayName, int minValue, int maxValue, string valueFormat = "") : base(displayName)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            ValueFormat = valueFormat;
        }

        public int MinValue { get; }

        public int MaxValue { get; }

        public string ValueFormat { get; }
    }

    public sealed class SettingPropertyFloatingIntegerAttribute : BaseSettingPropertyAttribute
    {
        public SettingPropertyFloatingIntegerAttribute(string displayName, float minValue, float maxValue, string valueFormat = "") : base(displayName)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            ValueFormat = valueFormat;
        }

        public float MinValue { get; }

        public float MaxValue { get; }

        public string ValueFormat { get; }
    }

    public sealed class SettingPropertyTextAttribute : BaseSettingPropertyAttribute
    {
        public SettingPropertyTextAttribute(string displayName) : base(displayName)
        {
        }
    }

    public sealed class SettingPropertyDropdownAttribute : BaseSettingPropertyAttribute
    {
        public SettingPropertyDropdownAttribute(string displayName) : base(displayName)
        {
        }
    }

    public sealed class SettingPropertyButtonAttribute : BaseSettingPropertyAttribute
    {
        public SettingPropertyButtonAttribute(string displayName) : base(displayName)
        {
        }

        public string Content { get; set; } = string.Empty;
    }
}
