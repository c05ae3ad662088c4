/*
 * Names the story wars so event handlers can find them through GetWar. NONE marks unnamed entries,
 * such as custom wars, which GetWar never returns.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.Localization;

namespace ROT.CampaignBehaviors
{
    public enum WarID
    {
        NONE,
        FIVE_KINGS_NORTH_WESTERLANDS,
        FIVE_KINGS_REACH_RIVERLANDS,
        FIVE_KINGS_REACH_NORTH,
        FIVE_KINGS_WESTERLANDS_REACH,
        DANY_INVASION_VALE_WESTERLANDS,
        DANY_INVASION_TARGARYEN_WESTERLANDS,
        DANY_INVASION_DORNE_WESTERLANDS,
        DANYS_REVENGE,
        AEGON_INVASION_WESTERLANDS
    }
}
