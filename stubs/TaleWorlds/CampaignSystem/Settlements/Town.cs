// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.Settlements
{
    public class Town : Fief
    {
        public static MBReadOnlyList<Town> AllTowns => CampaignObjectManager.Current.Settlements.Where(s => s.IsTown).Select(s => s.Town).ToMBList();

        public bool IsCastle { get; set; }

        public bool IsTown => !IsCastle;

        public float Prosperity { get; set; } = 1000f;

        public float Security { get; set; } = 50f;

        public float Loyalty { get; set; } = 50f;

        public bool InRebelliousState { get; private set; }

        public int WallLevel { get; set; } = 1;

        public TownMarketData MarketData { get; } = new TownMarketData();

        public List<Workshops.Workshop> Workshops { get; } = new List<Workshops.Workshop>();

        public int GetNumberOfTroops()
        {
            return GarrisonParty?.MemberRoster.TotalManCount ?? 0;
        }

        public int GetWallLevel()
        {
            // Here the level is a plain stored number that defaults to 1, unlike the game's Town,
            // which takes it from the level of its wall building.
            return WallLevel;
        }

        // The campaign's daily tick of a town: loyalty changes through the loyalty model.
        internal void DailyTick()
        {
            var loyaltyModel = Campaign.Current.Models.SettlementLoyaltyModel;
            Loyalty = System.Math.Max(0f, System.Math.Min(100f, Loyalty + loyaltyModel.CalculateLoyaltyChange(this).ResultNumber));
            bool rebellious = Loyalty <= loyaltyModel.RebelliousStateStartLoyaltyThreshold;
            if (rebellious != InRebelliousState)
            {
                InRebelliousState = rebellious;
                System.Console.WriteLine("[settlement] " + Name + (rebellious ? " is in a rebellious state" : " is calm again"));
            }
        }
    }
}
