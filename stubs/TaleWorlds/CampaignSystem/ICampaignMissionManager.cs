// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.MountAndBlade;

namespace TaleWorlds.CampaignSystem
{
    public interface ICampaignMissionManager
    {
        Mission OpenTownCenterMission(string scene, Location location, CharacterObject talkToChar, int townUpgradeLevel, string playerSpawnTag);

        Mission OpenBattleMission(string scene);

        Mission OpenIndoorMission(string scene, int townUpgradeLevel, Location location, CharacterObject talkToChar);

        Mission OpenPrisonBreakMission(string scene, Location location, CharacterObject prisonerCharacter, CharacterObject companionCharacter);

        Mission OpenArenaDuelMission(string scene, Location location, CharacterObject duelCharacter, bool requireCivilianEquipment, bool spawnBothSidesWithHorse, Action<CharacterObject> onDuelEndAction, float customAgentHealth);
    }
}
