/*
 * Chooses the image for each loading screen by running after the view model's own image pick and
 * overwriting it. During a campaign, BuildLocationScreens turns the main party's position into a
 * list of region image numbers and reads the current settlement into a forced number. A forced
 * number is always shown; otherwise a region image has a 25% chance, and failing that a generic
 * image is drawn that avoids the last four generic picks. The static fields below carry the last
 * region image, the last generic image and that history from one call to the next.
 */
using Helpers;
using TaleWorlds.CampaignSystem;
using System;
using System.Collections.Generic;
using TaleWorlds.MountAndBlade;
using TaleWorlds.Core;
using SandBox.GauntletUI;
using HarmonyLib;
using SandBox;
using TaleWorlds.MountAndBlade.GauntletUI;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Library;
using ROT.Misc;
using TaleWorlds.Localization;
using System.Linq;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.TwoDimension;
using TaleWorlds.InputSystem;

namespace ROT.HarmonyPatches.Core
{
    [HarmonyPatch]
    static class LoadingScreenPatches
    {
        /// <summary>
        /// Filled and loaded on the first call only, then reused by every later call.
        /// </summary>
        private static SpriteCategory _rotLoadingCategory;
        /// <summary>
        /// Set when a region image is shown so that the next call drops that image from the
        /// candidates, then cleared by that call.
        /// </summary>
        private static bool _lastImageWasROT;

        [HarmonyPostfix]
        [HarmonyPatch(typeof(LoadingWindowViewModel), "SetNextGenericImage")]
        static void SetNextGenericImage(LoadingWindowViewModel __instance, int ____totalGenericImageCount,
            Action<bool, int> ____handleSPPartialLoading)
        {
            if (_rotLoadingCategory == null)
            {
                // Loaded before any "ui_loading_" name is assigned, so those sprites exist when
                // the view uses them.
                _rotLoadingCategory = UIResourceManager.SpriteData.SpriteCategories["rot_loading"];
                _rotLoadingCategory.Load(UIResourceManager.ResourceContext, UIResourceManager.UIResourceDepot);
            }
            Random random = new Random();
            List<int> potentialImages = new List<int>();
            int forced = 0;
            // Outside a campaign the list stays empty and forced stays 0, so only the generic
            // branch below can run.
            if (Campaign.Current != null)
            {
                potentialImages = BuildLocationScreens(out forced);
            }

            // Keeps the same region image from showing twice in a row, though a forced image skips
            // this check.
            if (_lastImageWasROT)
            {
                potentialImages.Remove(_lastROTImage);
                _lastImageWasROT = false;
            }

            // Example: in King's Landing forced is 15, so "ui_loading_15" is shown whatever the
            // draw; with forced 0 and candidates [13, 16], one draw in four picks 13 or 16.
            if (forced > 0 || (potentialImages.Count > 0 && random.NextFloat() <= 0.25f))
            {
                int img = 0;

                if (forced > 0)
                {
                    img = forced;
                }
                else
                {
                    img = potentialImages.GetRandomElementInefficiently();
                }

                // The "00" format pads to two digits, so 13 gives "ui_loading_13".
                __instance.LoadingImageName = "ui_loading_" + img.ToString("00");

                _lastROTImage = img;
                _lastImageWasROT = true;
            }
            else
            {
                int image;
                bool recentlyShown;
                do
                {
                    // The upper bound of Next is exclusive, so the draw runs from 1 to the count
                    // minus one; with 8 or fewer images the history is ignored and repeats are
                    // allowed.
                    image = random.Next(1, ____totalGenericImageCount);
                    recentlyShown = (____totalGenericImageCount > 8 && _lastFourImages.Contains(image));
                } while (recentlyShown);
                // Holds at most four entries, dropping the oldest from the front.
                _lastFourImages.Add(image);
                if (_lastFourImages.Count > 4)
                {
                    _lastFourImages.RemoveAt(0);
                }

                // The delegate is called with false and the previous generic image, then with true
                // and the new one; a null delegate skips both calls.
                ____handleSPPartialLoading?.Invoke(false, _lastRandomImage);

                ____handleSPPartialLoading?.Invoke(true, image);

                __instance.LoadingImageName = "loading_" + image.ToString("00");
                _lastRandomImage = image;
            }
        }

        /// <summary>
        /// Each check adds at most one image number. The forced checks run in order and each
        /// overwrites the last, so freefolk beats nightswatch, which beats King's Landing, which
        /// beats aserai.
        /// </summary>
        private static List<int> BuildLocationScreens(out int forced)
        {
            Random random = new Random();
            List<int> screens = new List<int>();
            forced = 0;
            // Proximity uses the campaign's average distance between two fortifications as its
            // radius; the King's Landing check below works the same way.
            if (MobileParty.MainParty.Position2D.Distance(ROTSettlements.Winterfell.GatePosition) < Campaign.AverageDistanceBetweenTwoFortifications)
            {
                screens.Add(13);
            }
            if (DorneLoadingScreen())
            {
                screens.Add(14);
            }
            if (MobileParty.MainParty.Position2D.Distance(ROTSettlements.KingsLanding.GatePosition) < Campaign.AverageDistanceBetweenTwoFortifications)
            {
                screens.Add(15);
            }
            if (WallLoadingScreen())
            {
                screens.Add(16);
            }
            if (WesterlandsLoadingScreen()) {
                screens.Add(17);
            }
            // Only one of 18 or 19 is considered, chosen by which side of Lotus Bay the party is
            // on, and it is then added with a 40% chance.
            if (MobileParty.MainParty.Position2D.IsEastOfPoint(ROTSettlements.LotusBay.Position2D))
            {
                if (random.NextFloat() < 0.4f) {
                    screens.Add(18);
                }
            }
            else
            {
                if (random.NextFloat() < 0.4f) {
                    screens.Add(19);
                }
            }
            // Beyond the Wall both 16, through WallLoadingScreen, and 20 are added.
            if (MobileParty.MainParty.Position2D.IsBeyondTheWall())
            {
                screens.Add(20);
            }
            if (Settlement.CurrentSettlement?.Culture?.StringId == "aserai")
            {
                forced = 14;
            }
            if (Settlement.CurrentSettlement == ROTSettlements.KingsLanding)
            {
                forced = 15;
            }
            if (Settlement.CurrentSettlement?.Culture?.StringId == "nightswatch")
            {
                forced = 16;
            }
            if (Settlement.CurrentSettlement?.Culture?.StringId == "freefolk")
            {
                forced = 20;
            }
            return screens;
        }

        /// <summary>
        /// Walks the edges Starfall, Dune, Wyl, Broken Arm and a fixed point in turn and returns
        /// false on the first negative RelationToLine value; true only when every edge gives zero
        /// or more.
        /// </summary>
        public static bool DorneLoadingScreen()
        {
            if (ROTUtilities.RelationToLine(ROTSettlements.Starfall.GatePosition, ROTSettlements.Dune.Position2D, MobileParty.MainParty.Position2D) < 0f)
            {
                return false;
            }
            else if (ROTUtilities.RelationToLine(ROTSettlements.Dune.Position2D, ROTSettlements.Wyl.GatePosition, MobileParty.MainParty.Position2D) < 0f)
            {
                return false;
            }
            else if (ROTUtilities.RelationToLine(ROTSettlements.Wyl.GatePosition, ROTSettlements.BrokenArm.Position2D, MobileParty.MainParty.Position2D) < 0f)
            {
                return false;
            }
            else if (ROTUtilities.RelationToLine(ROTSettlements.BrokenArm.Position2D, new Vec2(710f, 0f), MobileParty.MainParty.Position2D) < 0f)
            {
                return false;
            }
            else return true;
        }

        /// <summary>
        /// True when the party is within the fortification range of either Wall segment or beyond
        /// the Wall.
        /// </summary>
        private static bool WallLoadingScreen()
        {
            double range = Campaign.AverageDistanceBetweenTwoFortifications;
            if (ROTUtilities.DistanceToLine(MobileParty.MainParty.Position2D, ROTUtilities._wallStart, ROTUtilities._wallMiddle, out _) < range)
            {
                return true;
            }
            else if (ROTUtilities.DistanceToLine(MobileParty.MainParty.Position2D, ROTUtilities._wallMiddle, ROTUtilities._wallEnd, out _) < range)
            {
                return true;
            }
            else if (MobileParty.MainParty.Position2D.IsBeyondTheWall())
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Same test as DorneLoadingScreen over seven edges that close back on Cornhalls; any
        /// negative value returns false.
        /// </summary>
        public static bool WesterlandsLoadingScreen()
        {
            if (ROTUtilities.RelationToLine(ROTSettlements.Cornhalls.Position2D, ROTSettlements.Crakehall.Position2D, MobileParty.MainParty.Position2D) < 0f)
            {
                return false;
            }
            else if (ROTUtilities.RelationToLine(ROTSettlements.Crakehall.Position2D, ROTSettlements.Kayce.Position2D, MobileParty.MainParty.Position2D) < 0f)
            {
                return false;
            }
            else if (ROTUtilities.RelationToLine(ROTSettlements.Kayce.Position2D, ROTSettlements.Banefort.Position2D, MobileParty.MainParty.Position2D) < 0f)
            {
                return false;
            }
            else if (ROTUtilities.RelationToLine(ROTSettlements.Banefort.Position2D, ROTSettlements.Ironbay.Position2D, MobileParty.MainParty.Position2D) < 0f)
            {
                return false;
            }
            else if (ROTUtilities.RelationToLine(ROTSettlements.Ironbay.Position2D, ROTSettlements.RedHorn.Position2D, MobileParty.MainParty.Position2D) < 0f)
            {
                return false;
            }
            else if (ROTUtilities.RelationToLine(ROTSettlements.RedHorn.Position2D, ROTSettlements.TradingPost.Position2D, MobileParty.MainParty.Position2D) < 0f)
            {
                return false;
            }
            else if (ROTUtilities.RelationToLine(ROTSettlements.TradingPost.Position2D, ROTSettlements.Cornhalls.Position2D, MobileParty.MainParty.Position2D) < 0f)
            {
                return false;
            }
            else return true;
        }

        /// <summary>
        /// Passed to the partial-loading delegate with false on the next generic pick.
        /// </summary>
        private static int _lastRandomImage = 0;
        /// <summary>
        /// Removed from the candidates on the next call while _lastImageWasROT is set.
        /// </summary>
        private static int _lastROTImage = 0;
        private static readonly List<int> _lastFourImages = new List<int>();
    }
}
