// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace TaleWorlds.CampaignSystem.Settlements.Locations
{
    public class LocationCharacter
    {
        public delegate void AddBehaviorsDelegate(Agent agent);

        public enum CharacterRelations
        {
            Neutral,
            Friendly,
            Enemy
        }

        public LocationCharacter(AgentData agentData, AddBehaviorsDelegate addBehaviorsDelegate, string spawnTag, bool fixedLocation, CharacterRelations characterRelation, string actionSetCode, bool useCivilianEquipment, bool isFixedCharacter = false, ItemObject specialItem = null, bool isHidden = false, bool isVisualTracked = false, bool overrideBodyProperties = false)
        {
            AgentData = agentData;
            AddBehaviors = addBehaviorsDelegate;
            SpecialTargetTag = spawnTag;
            FixedLocation = fixedLocation;
            CharacterRelation = characterRelation;
            ActionSetCode = actionSetCode;
            UseCivilianEquipment = useCivilianEquipment;
            IsFixedCharacter = isFixedCharacter;
            SpecialItem = specialItem;
            IsHidden = isHidden;
            IsVisualTracked = isVisualTracked;
        }

        public AgentData AgentData { get; }

        public CharacterObject Character => AgentData?.AgentCharacter as CharacterObject;

        public AddBehaviorsDelegate AddBehaviors { get; }

        public string SpecialTargetTag { get; }

        public bool FixedLocation { get; }

        public CharacterRelations CharacterRelation { get; }

        public string ActionSetCode { get; }

        public bool UseCivilianEquipment { get; }

        public bool IsFixedCharacter { get; }

        public ItemObject SpecialItem { get; }

        public bool IsHidden { get; set; }

        public bool IsVisualTracked { get; }
    }
}
