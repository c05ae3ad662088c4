// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.Encyclopedia.Pages
{
    // The encyclopedia's list of heroes: one list item per living hero.
    public class DefaultEncyclopediaHeroPage
    {
        public MBList<EncyclopediaListItem> GetListItems()
        {
            return Hero.AllAliveHeroes.Select(h => new EncyclopediaListItem(h, h.Name.ToString(), "", h.StringId, "Hero", true)).ToMBList();
        }
    }
}
