// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Linq;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.ViewModelCollection.Party;

namespace TaleWorlds.CampaignSystem
{
    // The party screen: its view model, printed.
    public static class PartyScreenManager
    {
        public static PartyVM PartyVM { get; private set; }

        /// <summary>
        /// Builds a fresh PartyVM and prints the main party's troops and prisoners to the console,
        /// with counts read from the rosters. It does not open the party screen, as the game does.
        /// </summary>
        public static void OpenScreenAsNormal()
        {
            PartyVM = new PartyVM();
            Console.WriteLine("[party screen] troops:");
            foreach (PartyCharacterVM troop in PartyVM.MainPartyTroops)
            {
                Console.WriteLine("  " + troop.Character.Name + " x" + PartyBase.MainParty.MemberRoster.GetTroopCount(troop.Character)
                    + string.Concat(troop.Upgrades.Select(u => ", upgrade to " + u.Target.Name + (u.Requirements.ItemRequirement != null ? " (needs " + u.Requirements.ItemRequirement + ")" : "") + (u.IsAvailable ? "" : " unavailable"))));
            }
            Console.WriteLine("[party screen] prisoners:");
            foreach (PartyCharacterVM prisoner in PartyVM.MainPartyPrisoners)
            {
                Console.WriteLine("  " + prisoner.Character.Name + " x" + PartyBase.MainParty.PrisonRoster.GetTroopCount(prisoner.Character) + (prisoner.IsExecutable ? " (can be executed)" : ""));
            }
        }
    }
}
