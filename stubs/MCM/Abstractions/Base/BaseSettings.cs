// Small replacement for MCM's settings API: a settings object read (with Newtonsoft.Json) from the file the user saved.
// The file is <folder>/<FolderName>/<Id>.json, where <folder> is the MCM_SETTINGS_DIR environment
// variable or, when that is unset, Configs/ModSettings/Global next to the program. It holds one JSON
// object keyed by property name, e.g. {"Ravens": false, "SendRavenGoldCost": 250, "MarkerColor": "#FF0000",
// "ROTMusicTracks": 1}; a dropdown takes its selected index, its selected value or {"SelectedIndex": n}.
// Properties missing from the file keep their initial values.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using MCM.Abstractions.Attributes.v2;
using MCM.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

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
            JObject values;
            try
            {
                values = JObject.Parse(File.ReadAllText(FilePath));
            }
            catch (JsonReaderException)
            {
                Console.WriteLine("MCM: " + FilePath + " does not hold a JSON object; defaults are used.");
                return;
            }
            foreach (JProperty entry in values.Properties())
            {
                PropertyInfo property = GetType().GetProperty(entry.Name, BindingFlags.Public | BindingFlags.Instance);
                if (property == null || !TrySet(property, entry.Value))
                {
                    Console.WriteLine("MCM: setting '" + entry.Name + "' in " + FilePath + " is ignored.");
                }
            }
        }

        private bool TrySet(PropertyInfo property, JToken value)
        {
            Type type = property.PropertyType;
            bool dropdown = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dropdown<>);
            if (!dropdown && (!property.CanWrite || typeof(Delegate).IsAssignableFrom(type)))
            {
                return false;
            }
            try
            {
                if (dropdown)
                {
                    // A dropdown takes its selected index, its selected value or {"SelectedIndex": n}.
                    object list = property.GetValue(this);
                    value = (value as JObject)?["SelectedIndex"] ?? value;
                    int position = value.Type == JTokenType.String ? ((IEnumerable)list).Cast<object>().Select(o => Convert.ToString(o, CultureInfo.InvariantCulture)).ToList().IndexOf((string)value) : -1;
                    type.GetProperty("SelectedIndex").SetValue(list, position >= 0 ? position : value.ToObject<int>());
                }
                else
                {
                    property.SetValue(this, value.ToObject(type));
                }
                return true;
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return false;
            }
        }
    }
}
