// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Globalization;
using System.Xml;

namespace TaleWorlds.Core
{
    public struct BodyProperties
    {
        public BodyProperties(float age, float weight, float build, string key)
        {
            Age = age;
            Weight = weight;
            Build = build;
            // The key text is kept as given, unlike the game, which decodes it into static body
            // parts.
            Key = key ?? string.Empty;
        }

        public float Age { get; }

        public float Weight { get; }

        public float Build { get; }

        public string Key { get; }

        public static bool FromString(string keyValue, out BodyProperties bodyProperties)
        {
            bodyProperties = default;
            if (string.IsNullOrEmpty(keyValue))
            {
                return false;
            }
            try
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(keyValue);
                XmlElement element = document.DocumentElement;
                if (element == null || element.Name != "BodyProperties")
                {
                    return false;
                }
                bodyProperties = new BodyProperties(ReadFloat(element, "age"), ReadFloat(element, "weight"), ReadFloat(element, "build"), element.GetAttribute("key"));
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        private static float ReadFloat(XmlElement element, string attribute)
        {
            return float.TryParse(element.GetAttribute(attribute), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : 0f;
        }
    }
}
