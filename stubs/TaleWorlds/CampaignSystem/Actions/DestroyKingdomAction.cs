// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;

namespace TaleWorlds.CampaignSystem.Actions
{
    /// <summary>
    /// Detaches every clan, sets the kingdom neutral toward each enemy, marks it eliminated, then
    /// raises the kingdom-destroyed event.
    /// </summary>
    public static class DestroyKingdomAction
    {
        public static void Apply(Kingdom destroyedKingdom)
        {
            foreach (Clan clan in destroyedKingdom.Clans)
            {
                clan.Kingdom = null;
            }
            foreach (IFaction enemy in destroyedKingdom.FactionsAtWarWith.ToList())
            {
                FactionManager.SetNeutral(destroyedKingdom, enemy);
            }
            destroyedKingdom.IsEliminated = true;
            CampaignEventDispatcher.Instance.OnKingdomDestroyed(destroyedKingdom);
        }
    }
}
