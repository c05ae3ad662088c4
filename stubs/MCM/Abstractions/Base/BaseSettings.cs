// Small replacement for MCM's settings API: a settings object read from the file the user saved.
// The file is <folder>/<FolderName>/<Id>.json, where <folder> is the MCM_SETTINGS_DIR environment
// variable or, when that is unset, Configs/ModSettings/Global next to the program. It holds one JSON
// object keyed by property name, e.g. {"Ravens": false, "SendRavenGoldCost": 250, "MarkerColor": "#FF0000",
// "ROTMusicTracks": 1}; a dropdown takes its selected index, its selected value or {"SelectedIndex": n}.
// Properties missing from the file keep their initial values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using MCM.Abstractions.Attributes.v2;
using MCM.Common;

namespace MCM.Abstractions.Base
{
    public abstract class BaseSettings
    {
        public abstract string Id { get; }

        public abstract string DisplayName { get; }

        public virtual string FolderName => string.Empty;

        public virtual string FormatType => "json";

        public static string SettingsFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("MCM_SETTINGS_DIR");
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs", "ModSettings", "Global")
                    : folder;
            }
        }

        public string FilePath => string.IsNullOrEmpty(FolderName)
            ? Path.Combine(SettingsFolder, Id + ".json")
            : Path.Combine(SettingsFolder, FolderName, Id + ".json");

        // Runs the Action of a button setting, named by its property or by the name the menu shows (its display name
        // without the "{=id}" prefix), as pressing the button in the menu does.
        public bool PressButton(string name)
        {
            PropertyInfo property = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p =>
                p.GetCustomAttribute<SettingPropertyButtonAttribute>() is SettingPropertyButtonAttribute button
                && (p.Name == name || Regex.Replace(button.DisplayName, @"^\{=[^}]*\}", "") == name));
            if (property == null || !(property.GetValue(this) is Action action))
            {
                return false;
            }
            action();
            return true;
        }

        public void Load()
        {
            if (!File.Exists(FilePath))
            {
                return;
            }
            if (!(SettingsJson.Parse(File.ReadAllText(FilePath)) is Dictionary<string, object> values))
            {
                Console.WriteLine("MCM: " + FilePath + " does not hold a JSON object; defaults are used.");
                return;
            }
            foreach (KeyValuePair<string, object> entry in values)
            {
                PropertyInfo property = GetType().GetProperty(entry.Key, BindingFlags.Public | BindingFlags.Instance);
                if (property == null || !TrySet(property, entry.Value))
                {
                    Console.WriteLine("MCM: setting '" + entry.Key + "' in " + FilePath + " is ignored.");
                }
            }
        }

        private bool TrySet(PropertyInfo property, object value)
        {
            Type type = property.PropertyType;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dropdown<>))
            {
                return TrySetDropdown(property.GetValue(this), value);
            }
            if (!property.CanWrite || typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            try
            {
                if (type == typeof(string))
                {
                    property.SetValue(this, value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture));
                }
                else if (type == typeof(bool) && value is string text)
                {
                    property.SetValue(this, bool.Parse(text));
                }
                else if (value is string number)
                {
                    property.SetValue(this, Convert.ChangeType(double.Parse(number, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture));
                }
                else if (value != null && type.IsPrimitive)
                {
                    property.SetValue(this, Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return false;
            }
        }

        private static bool TrySetDropdown(object dropdown, object value)
        {
            if (dropdown == null)
            {
                return false;
            }
            if (value is Dictionary<string, object> fields && fields.TryGetValue("SelectedIndex", out object index))
            {
                value = index;
            }
            PropertyInfo selectedIndex = dropdown.GetType().GetProperty("SelectedIndex");
            if (value is double d)
            {
                selectedIndex.SetValue(dropdown, (int)d);
                return true;
            }
            if (value is string text)
            {
                int position = ((System.Collections.IEnumerable)dropdown).Cast<object>().Select(o => Convert.ToString(o, CultureInfo.InvariantCulture)).ToList().IndexOf(text);
                if (position >= 0)
                {
                    selectedIndex.SetValue(dropdown, position);
                    return true;
                }
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed))
                {
                    selectedIndex.SetValue(dropdown, parsed);
                    return true;
                }
            }
            return false;
        }
    }
}
