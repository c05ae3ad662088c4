// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Party;

namespace Helpers
{
    public static class MenuHelper
    {
        /// <summary>
        /// The quest flags are always reset to None here, whereas the game sets them from the
        /// hero's issues and quests.
        /// </summary>
        public static void SetIssueAndQuestDataForHero(MenuCallbackArgs args, Hero hero, bool isCompanion = false)
        {
            args.OptionQuestData = GameMenuOption.IssueQuestFlags.None;
        }

        public static bool EncounterCaptureEnemyCondition(MenuCallbackArgs args)
        {
            MapEvent battle = PlayerEncounter.Battle;
            return battle != null && battle.WinningSide == battle.PlayerSide;
        }

        public static void EncounterAttackConsequence(MenuCallbackArgs args)
        {
            MapEvent battle = PlayerEncounter.Battle;
            if (battle != null)
            {
                battle.IsPlayerSimulation = false;
            }
            Console.WriteLine("[battle] the player leads the attack");
            CampaignMission.OpenBattleMission(PlayerEncounter.GetBattleSceneForMapPatch(Campaign.Current.MapSceneWrapper.GetMapPatchAtPosition(MobileParty.MainParty.Position2D)));
        }

        public static void EncounterCaptureTheEnemyOnConsequence(MenuCallbackArgs args)
        {
            PlayerEncounter.Finish();
        }
    }
}
