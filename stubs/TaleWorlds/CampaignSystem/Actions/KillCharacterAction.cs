// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Linq;
using TaleWorlds.CampaignSystem.Election;

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class KillCharacterAction
    {
        public enum KillCharacterActionDetail
        {
            None,
            Murdered,
            DiedInLabor,
            DiedOfOldAge,
            DiedInBattle,
            WoundedInBattle,
            Executed,
            Lost
        }

        public static void ApplyByBattle(Hero victim, Hero killer, bool showNotification = true)
        {
            ApplyInternal(victim, killer, KillCharacterActionDetail.DiedInBattle, showNotification);
        }

        public static void ApplyByExecution(Hero victim, Hero executer = null, bool showNotification = true, bool isForced = false)
        {
            ApplyInternal(victim, executer, KillCharacterActionDetail.Executed, showNotification);
        }

        public static void ApplyByMurder(Hero victim, Hero killer = null, bool showNotification = true)
        {
            ApplyInternal(victim, killer, KillCharacterActionDetail.Murdered, showNotification);
        }

        private static void ApplyInLabor(Hero lostMother, bool showNotification = true)
        {
            ApplyInternal(lostMother, null, KillCharacterActionDetail.DiedInLabor, showNotification);
        }

        /// <summary>
        /// Unlike the game's action, this stub raises no hero-killed campaign event, so listeners
        /// never hear of the death, and the notice is only a console line.
        /// </summary>
        private static void ApplyInternal(Hero victim, Hero killer, KillCharacterActionDetail actionDetail, bool showNotification)
        {
            if (victim == null || !victim.IsAlive)
            {
                return;
            }
            victim.PartyBelongedTo?.MemberRoster.RemoveTroop(victim.CharacterObject);
            victim.PartyBelongedTo = null;
            victim.PartyBelongedToAsPrisoner?.PrisonRoster.RemoveTroop(victim.CharacterObject);
            victim.PartyBelongedToAsPrisoner = null;
            victim.ChangeState(Hero.CharacterStates.Dead);
            Clan clan = victim.Clan;
            if (clan?.Leader == victim)
            {
                Hero heir = clan.Heroes.FirstOrDefault(h => h.IsAlive && !h.IsChild);
                if (heir != null)
                {
                    clan.SetLeader(heir);
                }
                if (clan.Kingdom?.RulingClan == clan)
                {
                    clan.Kingdom.UnresolvedDecisions.Add(new KingSelectionKingdomDecision(clan.Kingdom));
                }
            }
            if (showNotification)
            {
                Console.WriteLine("[death] " + victim + " (" + actionDetail + (killer != null ? ", by " + killer : "") + ")");
            }
        }
    }
}
