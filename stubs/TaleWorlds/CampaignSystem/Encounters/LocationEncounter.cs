// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Encounters
{
    public class LocationEncounter
    {
        public LocationEncounter(Settlement settlement)
        {
            Settlement = settlement;
        }

        public Settlement Settlement { get; }

        public List<AccompanyingCharacter> CharactersAccompanyingPlayer { get; } = new List<AccompanyingCharacter>();

        public void RemoveAccompanyingCharacter(Hero hero)
        {
            CharactersAccompanyingPlayer.RemoveAll(c => c.LocationCharacter?.Character?.HeroObject == hero);
        }
    }
}
