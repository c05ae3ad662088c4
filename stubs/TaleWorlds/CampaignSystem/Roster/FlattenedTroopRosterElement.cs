// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.Roster
{
    public struct FlattenedTroopRosterElement
    {
        public FlattenedTroopRosterElement(CharacterObject troop, bool isWounded, int xp = 0)
        {
            Troop = troop;
            IsWounded = isWounded;
            Xp = xp;
        }

        public CharacterObject Troop { get; }

        public bool IsWounded { get; }

        public int Xp { get; }
    }
}
