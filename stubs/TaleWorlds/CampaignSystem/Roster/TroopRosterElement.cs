// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Roster
{
    public struct TroopRosterElement
    {
        public TroopRosterElement(CharacterObject character)
        {
            Character = character;
            Number = 0;
            WoundedNumber = 0;
            Xp = 0;
        }

        public CharacterObject Character { get; set; }

        public int Number { get; set; }

        public int WoundedNumber { get; set; }

        public int Xp { get; set; }
    }
}
