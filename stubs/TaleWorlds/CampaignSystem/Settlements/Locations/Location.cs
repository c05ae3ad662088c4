// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.Settlements.Locations
{
    public class Location
    {
        private readonly List<LocationCharacter> _characters = new List<LocationCharacter>();
        private string[] _sceneNames;

        public Location(string stringId, TextObject name, params string[] sceneNames)
        {
            StringId = stringId;
            Name = name;
            _sceneNames = sceneNames;
        }

        public string StringId { get; }

        public TextObject Name { get; }

        public IReadOnlyList<LocationCharacter> Characters => _characters;

        public string GetSceneName(int upgradeLevel)
        {
            if (_sceneNames == null || _sceneNames.Length == 0)
            {
                return "";
            }
            return _sceneNames[System.Math.Max(0, System.Math.Min(upgradeLevel, _sceneNames.Length - 1))];
        }

        public void SetSceneName(int upgradeLevel, string sceneName)
        {
            if (_sceneNames == null || _sceneNames.Length <= upgradeLevel)
            {
                var names = new string[upgradeLevel + 1];
                _sceneNames?.CopyTo(names, 0);
                _sceneNames = names;
            }
            _sceneNames[upgradeLevel] = sceneName;
        }

        public IEnumerable<LocationCharacter> GetCharacterList()
        {
            return _characters;
        }

        public void AddCharacter(LocationCharacter locationCharacter)
        {
            _characters.Add(locationCharacter);
        }

        public void RemoveLocationCharacter(LocationCharacter locationCharacter)
        {
            _characters.Remove(locationCharacter);
        }

        public override string ToString()
        {
            return StringId;
        }
    }
}
