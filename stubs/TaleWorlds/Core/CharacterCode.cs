// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core
{
    public class CharacterCode
    {
        private CharacterCode(string code)
        {
            Code = code;
        }

        public string Code { get; }

        public static CharacterCode CreateFrom(BasicCharacterObject character)
        {
            return new CharacterCode(character?.StringId ?? string.Empty);
        }
    }
}
