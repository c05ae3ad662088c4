// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultPartySpeedModel : PartySpeedModel
    {
        private static readonly TextObject _fordingText = new TextObject("{=NT5fwUuJ}Fording");

        public override float BaseSpeed => 5f;

        public override float MinimumSpeed => 1f;

        public override ExplainedNumber CalculateBaseSpeed(MobileParty party, bool includeDescriptions = false, int additionalTroopOnFootCount = 0, int additionalTroopOnHorseCount = 0)
        {
            // The base speed is always 5, and the party and the extra foot and horse troop counts
            // are ignored. The game's model derives the base speed from the party's troops, mounts
            // and load.
            return new ExplainedNumber(BaseSpeed, includeDescriptions);
        }

        // A party wading a ford moves slower.
        public override ExplainedNumber CalculateFinalSpeed(MobileParty mobileParty, ExplainedNumber finalSpeed)
        {
            if (Campaign.Current.MapSceneWrapper.GetFaceTerrainType(mobileParty.CurrentNavigationFace) == TerrainType.Fording)
            {
                finalSpeed.AddFactor(-0.3f, _fordingText);
            }
            return finalSpeed;
        }
    }
}
