// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.MountAndBlade;

namespace TaleWorlds.CampaignSystem
{
    /// <summary>
    /// Each Open method writes a console line, then hands the call to the current campaign's
    /// mission manager, and gives null when there is no campaign or no manager.
    /// </summary>
    public static class CampaignMission
    {
        public static ICampaignMission Current { get; set; }

        private static ICampaignMissionManager Manager => Campaign.Current?.CampaignMissionManager;

        public static Mission OpenTownCenterMission(string scene, Location location, CharacterObject talkToChar, int townUpgradeLevel, string playerSpawnTag = null)
        {
            Console.WriteLine("[mission] town center " + scene + " at " + location);
            return Manager?.OpenTownCenterMission(scene, location, talkToChar, townUpgradeLevel, playerSpawnTag);
        }

        public static Mission OpenBattleMission(string scene)
        {
            Console.WriteLine("[mission] battle " + scene);
            return Manager?.OpenBattleMission(scene);
        }

        public static Mission OpenIndoorMission(string scene, int townUpgradeLevel, Location location, CharacterObject talkToChar)
        {
            Console.WriteLine("[mission] indoor " + scene + " at " + location);
            return Manager?.OpenIndoorMission(scene, townUpgradeLevel, location, talkToChar);
        }

        public static Mission OpenPrisonBreakMission(string scene, Location location, CharacterObject prisonerCharacter, CharacterObject companionCharacter = null)
        {
            Console.WriteLine("[mission] prison break " + scene + " at " + location);
            return Manager?.OpenPrisonBreakMission(scene, location, prisonerCharacter, companionCharacter);
        }

        public static Mission OpenArenaDuelMission(string scene, Location location, CharacterObject duelCharacter, bool requireCivilianEquipment, bool spawnBothSidesWithHorse, Action<CharacterObject> onDuelEndAction, float customAgentHealth)
        {
            Console.WriteLine("[mission] arena duel " + scene + " against " + duelCharacter?.Name);
            return Manager?.OpenArenaDuelMission(scene, location, duelCharacter, requireCivilianEquipment, spawnBothSidesWithHorse, onDuelEndAction, customAgentHealth);
        }
    }
}
