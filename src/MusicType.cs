/*
 * Three selectable music sources, told apart by name only; no code here acts on them.
 */
using TaleWorlds.Engine;
using TaleWorlds.Library;

namespace ROT
{
    public enum MusicType
    {
        ROTMusic,
        ROTMusicRoyaltyFree,
        NativeBannerlordMusic
    }
}
