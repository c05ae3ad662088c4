// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem
{
    public struct PartyTemplateStack
    {
        public PartyTemplateStack(CharacterObject character, int minValue, int maxValue)
        {
            Character = character;
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public CharacterObject Character { get; }

        public int MinValue { get; }

        public int MaxValue { get; }
    }
}
