/*
 * Plays a fire particle effect on its entity whenever CustomHeroExecution raises its affirmative
 * event. It subscribes on init and unsubscribes on removal, so a removed component is no longer
 * called.
 */
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.ModuleManager;

namespace ROT.Dragon
{
    public class DragonFireCutscene : ScriptComponentBehavior
    {
        protected override void OnInit()
        {
            base.OnInit();
            CustomHeroExecution.OnAffirmativeEvent += StartCutscene;
        }

        protected override void OnRemoved(int removeReason)
        {
            CustomHeroExecution.OnAffirmativeEvent -= StartCutscene;
        }

        public void StartCutscene()
        {
            MatrixFrame particlePos = new MatrixFrame(Mat3.Identity, new Vec3(0f, 0f, 0f));
            // The effect is offset 5.5 on y and 1.9 on z in the entity's frame; each call adds
            // another particle system.
            particlePos.origin.y += 5.5f;
            particlePos.origin.z += 1.9f;
            particlePos.Elevate(0f);
            ParticleSystem.CreateParticleSystemAttachedToEntity("dragon_fire_air_cutscene", base.GameEntity, ref particlePos);

        }
    }
}
