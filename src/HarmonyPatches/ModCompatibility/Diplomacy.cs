/*
 * A Harmony prefix on DeclareWarAction.ApplyInternal that cancels war declarations involving the
 * Night's Watch or the Free Folk when the matching setting forbids it; returning false skips the
 * declaration, true lets it proceed.
 */
using ROT.Misc;
using HarmonyLib;
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using System.Collections.Generic;
using TaleWorlds.Library;


namespace ROT.HarmonyPatches.ModCompatibility
{
    internal class Diplomacy
    {
        [HarmonyPatch(typeof(DeclareWarAction), "ApplyInternal")]
        internal class DeclareWarActionPatch
        {
            private static bool Prefix(IFaction faction1, IFaction faction2, DeclareWarAction.DeclareWarDetail declareWarDetail)
            {
                // Declarations raised by StorylineWars itself, or made while it is not set, pass
                // unchecked.
                if (SubModule.StorylineWars == null || SubModule.StorylineWars.CallingDeclareWar)
                    return true;


                var factions = new List<IFaction>() { faction1, faction2 };
                // Wars involving the player's clan are never blocked here.
                if (factions.Contains(Clan.PlayerClan))
                    return true;

                if (factions.Contains(ROTKingdoms.NightsWatch) && ROTSettings.NightsWatchMayNotWar ||
                   factions.Contains(ROTKingdoms.FreeFolk) && ROTSettings.FreeFolkMayNotWar)
                {
                    // Still allowed when faction1 is a kingdom whose ruling clan is the player's.
                    if (faction1.IsKingdomFaction && ((Kingdom)faction1).RulingClan != null && ((Kingdom)faction1).RulingClan.Equals(Clan.PlayerClan))
                        return true;

                    return false;
                }
                return true;
            }
        }
    }
}
