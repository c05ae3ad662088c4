// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.ViewModelCollection.Encyclopedia.Pages
{
    public class EncyclopediaHeroPageVM : ViewModel
    {
        public EncyclopediaHeroPageVM(object obj)
        {
            Obj = obj;
            RefreshValues();
        }

        public object Obj { get; }

        public List<HeroVM> Allies { get; } = new List<HeroVM>();

        public List<HeroVM> Enemies { get; } = new List<HeroVM>();

        public override void RefreshValues()
        {
            base.RefreshValues();
            Allies.Clear();
            Enemies.Clear();
            if (!(Obj is Hero hero))
            {
                return;
            }
            foreach (Hero other in Hero.AllAliveHeroes)
            {
                if (other == hero)
                {
                    continue;
                }
                if (IsFriend(hero, other))
                {
                    Allies.Add(new HeroVM(other));
                }
                else if (IsEnemy(hero, other))
                {
                    Enemies.Add(new HeroVM(other));
                }
            }
        }

        private bool IsFriend(Hero h1, Hero h2)
        {
            return h1.GetRelation(h2) >= 10;
        }

        private bool IsEnemy(Hero h1, Hero h2)
        {
            return h1.GetRelation(h2) <= -10;
        }
    }
}
