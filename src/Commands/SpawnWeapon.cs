/*
 * Console command that spawns an item, looked up by its object id, as a weapon entity with static
 * physics in the current mission. The spawn frame comes from the player's agent when one exists,
 * or from the camera otherwise, so the command still works when no agent is controlled.
 */
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Library.CommandLineFunctionality;
using TaleWorlds.MountAndBlade;
using TaleWorlds.Library.EventSystem;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.Engine;
using TaleWorlds.ObjectSystem;
using static TaleWorlds.MountAndBlade.Mission;

namespace ROT.Commands
{
    class SpawnWeapon
    {
        [CommandLineArgumentFunction("spawn_weapon", "rot")]
        public static string Execute(List<string> strings)
        {
            string error = "";
            if (!CampaignCheats.CheckCheatUsage(ref error)) { return error; }

            if (!CampaignCheats.CheckParameters(strings, 1) || CampaignCheats.CheckHelp(strings))
            {
                return "Format is \"rot.spawn_weapon\" [item_id].";
            }

            if (Campaign.Current is null)
            {
                return "No campaign found, are you in the right game mode?";
            }

            if (Mission.Current is null)
            {
                return "You must be in a mission";
            }

            // An unknown id yields null and an error message naming the id.
            ItemObject item = MBObjectManager.Instance.GetObject<ItemObject>(strings[0]);

            if (item is null)
            {
                return "Unable to find an ItemObject with id " + strings[0];
            }

            MatrixFrame frame;
            if (Mission.Current.MainAgent is not null)
            {
                // Combines the agent's rotation with its position, so the weapon appears at the
                // agent's location and facing.
                frame = new MatrixFrame(Mission.Current.MainAgent.Frame.rotation, Mission.Current.MainAgent.Position);
            }
            else
            {
                // Without a main agent the camera's rotation and origin place the weapon where the
                // view is.
                frame = new MatrixFrame(Mission.Current.GetCameraFrame().rotation, Mission.Current.GetCameraFrame().origin);
            }

            MissionWeapon weapon = new MissionWeapon(item, null, null);
            // The weapon is passed by ref as the mission API requires; the returned entity
            // supplies the position reported back.
            GameEntity entity = Mission.Current.SpawnWeaponWithNewEntity(ref weapon, WeaponSpawnFlags.WithStaticPhysics, frame);
            return "Spawned " + item.Name + " at " + entity.GlobalPosition.ToString();
        }
    }
}
