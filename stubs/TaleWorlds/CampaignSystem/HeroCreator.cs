// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem
{
    public static class HeroCreator
    {
        public static Hero CreateSpecialHero(CharacterObject template, Settlement bornSettlement = null, Clan faction = null, Clan supporterOfClan = null, int age = -1)
        {
            CharacterObject character = CharacterObject.CreateFrom(template);
            var hero = new Hero(character.StringId);
            hero.SetName(template.Name, template.Name);
            hero.CharacterObject = character;
            hero.Template = template;
            hero.Culture = template.Culture;
            hero.Occupation = template.Occupation;
            hero.IsFemale = template.IsFemale;
            hero.Level = template.Level;
            hero.Clan = faction;
            hero.HomeSettlement = bornSettlement;
            hero.BattleEquipment = template.Equipment;
            hero.SetBirthDay(CampaignTime.Now - CampaignTime.Years(age >= 0 ? age : template.Age));
            CampaignEvents.HeroCreated.Invoke(hero, false);
            return hero;
        }

        public static Hero CreateHeroAtOccupation(Occupation neededOccupation, Settlement forcedHomeSettlement = null)
        {
            // Takes the first fitting template in list order, falling back to any culture; the
            // game picks among candidates at random, so results here repeat from run to run.
            CharacterObject template = CharacterObject.All.FirstOrDefault(c => c.Occupation == neededOccupation && !c.IsHero && (forcedHomeSettlement == null || c.Culture == forcedHomeSettlement.Culture))
                ?? CharacterObject.All.FirstOrDefault(c => c.Occupation == neededOccupation && !c.IsHero);
            if (template == null)
            {
                return null;
            }
            Hero hero = CreateSpecialHero(template, forcedHomeSettlement);
            hero.CurrentSettlement = forcedHomeSettlement;
            return hero;
        }
    }
}
