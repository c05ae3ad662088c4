/*
 * Subclasses the mission screen and only forwards the mission state to its base constructor,
 * adding no behavior of its own.
 */
using Bannerlord.UIExtenderEx;
using TaleWorlds.GauntletUI.Data;

namespace ROT.MissionBehaviors
{
    public class CustomCutsceneCamera : TaleWorlds.MountAndBlade.View.Screens.MissionScreen
    {
        public CustomCutsceneCamera(TaleWorlds.MountAndBlade.MissionState missionState)
            : base(missionState) {}
    }
}
