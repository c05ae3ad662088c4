// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem
{
    public static class FactionManager
    {
        public static bool IsAtWarAgainstFaction(IFaction faction1, IFaction faction2)
        {
            if (faction1 == null || faction2 == null || faction1 == faction2)
            {
                return false;
            }
            return faction1.FactionsAtWarWith.Contains(faction2) || faction2.FactionsAtWarWith.Contains(faction1);
        }

        public static void DeclareWar(IFaction faction1, IFaction faction2)
        {
            if (faction1 == null || faction2 == null || faction1 == faction2)
            {
                return;
            }
            if (!faction1.FactionsAtWarWith.Contains(faction2))
            {
                faction1.FactionsAtWarWith.Add(faction2);
            }
            if (!faction2.FactionsAtWarWith.Contains(faction1))
            {
                faction2.FactionsAtWarWith.Add(faction1);
            }
        }

        public static void SetNeutral(IFaction faction1, IFaction faction2)
        {
            faction1?.FactionsAtWarWith.Remove(faction2);
            faction2?.FactionsAtWarWith.Remove(faction1);
        }

        public static void DeclareAlliance(IFaction faction1, IFaction faction2)
        {
            SetNeutral(faction1, faction2);
        }
    }
}
