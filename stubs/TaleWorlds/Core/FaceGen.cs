// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Linq;
using System.Xml;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public static class FaceGen
    {
        private static string[] _raceNames = { "human" };

        // The races the modules' skins declare, in their order, read before the objects that name them;
        // a world declaring none keeps the one human race.
        internal static void ReadRaces(XmlDocument world)
        {
            string[] races = world.SelectNodes("/Objects/Race/@id").Cast<XmlNode>().Select(n => n.Value).ToArray();
            _raceNames = races.Length > 0 ? races : _raceNames;
        }

        public static string[] GetRaceNames()
        {
            return (string[])_raceNames.Clone();
        }

        public static BodyMeshMaturityType GetMaturityTypeWithAge(float age)
        {
            if (age < 14f)
            {
                return BodyMeshMaturityType.Child;
            }
            return age < 18f ? BodyMeshMaturityType.Teenager : BodyMeshMaturityType.Adult;
        }

        public static Monster GetMonsterWithSuffix(int race, string suffix)
        {
            string baseName = race >= 0 && race < _raceNames.Length ? _raceNames[race] : _raceNames[0];
            MBObjectManager objectManager = MBObjectManager.Instance;
            return objectManager.GetObject<Monster>(baseName + suffix)
                ?? objectManager.GetObject<Monster>(baseName)
                ?? objectManager.RegisterPresumedObject(new Monster { StringId = baseName + suffix });
        }

        internal static int GetRaceOrDefault(string raceName)
        {
            return Math.Max(0, Array.IndexOf(_raceNames, raceName));
        }
    }
}
