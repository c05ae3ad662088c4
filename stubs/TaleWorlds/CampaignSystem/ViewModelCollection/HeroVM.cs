// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core.ViewModelCollection;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.ViewModelCollection
{
    public class HeroVM : ViewModel
    {
        public HeroVM(Hero hero, bool useCivilian = false)
        {
            Hero = hero;
            UseCivilian = useCivilian;
            IsDead = hero != null && hero.IsDead;
            NameText = hero?.Name?.ToString() ?? string.Empty;
        }

        public Hero Hero { get; }

        public bool UseCivilian { get; }

        public string NameText { get; set; }

        public bool IsDead { get; set; }

        /// <summary>
        /// ClanBanner_9 stays null in this stub unless a caller sets it, while the game's HeroVM
        /// fills it from the hero's clan banner.
        /// </summary>
        public ImageIdentifierVM ClanBanner_9 { get; set; }
    }
}
