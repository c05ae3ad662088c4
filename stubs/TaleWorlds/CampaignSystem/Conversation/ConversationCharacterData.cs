// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;

namespace TaleWorlds.CampaignSystem.Conversation
{
    public struct ConversationCharacterData
    {
        public CharacterObject Character;

        public PartyBase Party;

        public bool NoHorse;

        public bool NoWeapon;

        public bool NoBodyguards;

        public bool SpawnedAfterFight;

        public bool IsCivilianEquipmentRequiredForLeader;

        public bool NoAgent;

        /// <summary>
        /// The bodyguard civilian-equipment argument is ignored here, while the game's struct
        /// stores it in a field.
        /// </summary>
        public ConversationCharacterData(CharacterObject character, PartyBase party = null, bool noHorse = false, bool noWeapon = false, bool spawnAfterFight = false, bool isCivilianEquipmentRequiredForLeader = false, bool isCivilianEquipmentRequiredForBodyGuardCharacters = false, bool noBodyguards = false)
        {
            Character = character;
            Party = party;
            NoHorse = noHorse;
            NoWeapon = noWeapon;
            SpawnedAfterFight = spawnAfterFight;
            IsCivilianEquipmentRequiredForLeader = isCivilianEquipmentRequiredForLeader;
            NoBodyguards = noBodyguards;
            NoAgent = false;
        }
    }
}
