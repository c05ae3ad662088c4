// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.CharacterCreationContent
{
    public class CharacterCreationState : TaleWorlds.Core.GameState
    {
        public CharacterCreationState(CharacterCreationContentBase content)
        {
            CurrentCharacterCreationContent = content;
        }

        public CharacterCreationContentBase CurrentCharacterCreationContent { get; }
    }
}
