/*
 * Replaces the game's music with psai soundtracks chosen by ROTSettings.ROTMusicTracks. One prefix
 * loads the chosen soundtrack project before the music manager initializes, unless sound is
 * disabled. Another takes over menu mode for either ROT setting, setting the manager's mode itself
 * and skipping vanilla.
 */
using HarmonyLib;
using psai.net;
using System.IO;
using TaleWorlds.Engine;
using TaleWorlds.MountAndBlade;

namespace ROT.HarmonyPatches.Core
{
    [HarmonyPatch]
    public static class MBMusicManagerPatches
    {
        [HarmonyPrefix]
        [HarmonyPatch(typeof(MBMusicManager), "Initialize")]
        public static void OverrideCreation()
        {
            if (!TaleWorlds.Engine.NativeConfig.DisableSound)
            {
                string path;
                // Any other setting returns before loading, leaving vanilla music in place.
                switch (ROTSettings.ROTMusicTracks)
                {
                    case MusicType.ROTMusic:
                        path = Path.Combine(Utilities.GetFullModulePath("ROT-Content") + "music/soundtrack.xml");
                        break;
                    case MusicType.ROTMusicRoyaltyFree:
                        path = Path.Combine(Utilities.GetFullModulePath("ROT-Content") + "music/soundtrack2.xml");
                        break;
                    default:
                        return;
                }
                PsaiCore.Instance.LoadSoundtrackFromProjectFile(path);
            }
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(MBMusicManager), "ActivateMenuMode")]
        public static bool UseTowMenuMusicId(ref MBMusicManager __instance)
        {
            if (ROTSettings.ROTMusicTracks == MusicType.ROTMusic || ROTSettings.ROTMusicTracks == MusicType.ROTMusicRoyaltyFree)
            {
                // main menu music id = 401
                System.Random r = new System.Random();
                // With both bounds equal, Next returns 401 every time.
                int nextMusic = r.Next(401, 401);

                // Note: without this, the music mode is wrong for any future menu sitations (such as resuming a game)
                typeof(MBMusicManager).GetProperty("CurrentMode").SetValue(__instance, MusicMode.Menu);

                PsaiCore.Instance.MenuModeEnter(nextMusic, 0.5f);

                // Skip vanilla
                return false;
            }

            // Settings without a ROT soundtrack let vanilla menu music run.
            return true;
        }
    }
}
