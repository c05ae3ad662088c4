// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultDiplomacyModel : DiplomacyModel
    {
        public override void GetHeroesForEffectiveRelation(Hero hero1, Hero hero2, out Hero effectiveHero1, out Hero effectiveHero2)
        {
            effectiveHero1 = hero1;
            effectiveHero2 = hero2;
        }

        public override bool IsClanEligibleToBecomeRuler(Clan clan)
        {
            return clan != null;
        }

        public override float GetScoreOfWar(IFaction factionDeclaresWar, IFaction factionDeclaredWar, IFaction evaluatingClan, out TextObject reason)
        {
            return GetScoreOfWarInternal(factionDeclaresWar, factionDeclaredWar, evaluatingClan, false, out reason);
        }

        // A war on a faction with more men under arms than one's own is feared.
        private float GetScoreOfWarInternal(IFaction factionDeclaresWar, IFaction factionDeclaredWar, IFaction evaluatingClan, bool evaluatingPeace, out TextObject reason)
        {
            reason = TextObject.Empty;
            if (!evaluatingPeace && MenOf(factionDeclaredWar) > MenOf(factionDeclaresWar))
            {
                reason = new TextObject("{=gsmmoKNd}The {ENEMY_KINGDOM_INFORMAL_NAME} grows too strong to leave alone.");
                reason.SetTextVariable("ENEMY_KINGDOM_INFORMAL_NAME", factionDeclaredWar.Name);
            }
            return evaluatingPeace ? 0f : -1000f;
        }

        private static int MenOf(IFaction faction)
        {
            return MobileParty.All.Where(p => p.MapFaction == faction).Sum(p => p.MemberRoster.TotalHealthyCount);
        }

        // A clan wants to join a kingdom as much as its leader likes the kingdom's ruler.
        public override float GetScoreOfClanToJoinKingdom(Clan clan, Kingdom kingdom)
        {
            return clan?.Leader != null && kingdom?.Leader != null ? clan.Leader.GetRelation(kingdom.Leader) : -1f;
        }
    }
}
