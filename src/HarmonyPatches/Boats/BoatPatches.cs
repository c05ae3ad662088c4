/*
 * Harmony patches that treat parties on fording terrain as boats. They silence step sounds,
 * rewrite one speed factor, clamp map heights to the water level and give nearby parties a boat
 * model sized by troop count. They also skip caravan battle setup on water or on listed scenes.
 * The only shared state is the replacement tooltip text.
 */
using System.Linq;
using HarmonyLib;
using ROT.HarmonyPatches.Boats;
using SandBox;
using SandBox.View.Map;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade.Source.Missions;

namespace ROT.HarmonyPatches.Boats;

[HarmonyPatch]
public class BoatPatches
{
	/// <summary>
	/// Description put into the tooltip whenever Prefix2 rewrites a factor.
	/// </summary>
	private static readonly TextObject _sailEffect = new("{=sailing}Sailing");

	[HarmonyPrefix]
	[HarmonyPatch(typeof(SandBox.View.Map.MapScreen), "StepSounds")]
	private static bool Prefix1(MobileParty party)
	{
		// Returning false skips the original StepSounds, so parties on a fording face play no step
		// sound; on other terrain the original runs.
		return Campaign.Current.MapSceneWrapper.GetFaceTerrainType(party.CurrentNavigationFace) != TerrainType.Fording;
	}

	[HarmonyPrefix]
	[HarmonyPatch(typeof(ExplainedNumber), nameof(ExplainedNumber.AddFactor))]
	public static void Prefix2(ref float value, ref TextObject? description)
	{
		// Any factor whose description contains the marker string is forced to 0.4, whatever value
		// the caller passed; for example, a factor passed as 0.1 is added as 0.4.
		if (description is not null && description.Contains("NT5fwUuJ"))
		{
			value = 0.4f;
			description = _sailEffect;
		}
	}

	[HarmonyPostfix]
	[HarmonyPatch(typeof(MapScene), nameof(MapScene.GetHeightAtPoint))]
	public static void Postfix1(MapScene __instance, ref float height)
	{
		// Points below the scene's water level report the water level instead, so terrain at 1.2
		// under water at 2.0 returns 2.0.
		height = MathF.Max(height, __instance.Scene.GetWaterLevel());
	}

	[HarmonyPostfix]
	[HarmonyPatch(typeof(PartyVisual), "TickMobilePartyVisual")]
	private static void Postfix2(PartyVisual __instance, (string, GameEntityComponent?) ____cachedBannerComponent)
	{
		GameEntity entity = __instance.StrategicEntity;
		// Only parties within one average fortification distance of the main party are handled,
		// which bounds the work done each tick.
		if (__instance.Position.Distance(MobileParty.MainParty.Position2D) > Campaign.AverageDistanceBetweenTwoFortifications) return;
		// ChildCount of zero means no boat is attached yet, so the boat is built once per entry
		// into water and not on every tick.
		if (Campaign.Current.MapSceneWrapper.GetTerrainTypeAtPosition(__instance.Position) == TerrainType.Fording && entity.ChildCount == 0)
		{
			MatrixFrame identity = MatrixFrame.Identity;
			MetaMesh metaMesh;
			GameEntity gameEntity = GameEntity.CreateEmpty(entity.Scene);
			int totalManCount = __instance.PartyBase.MemberRoster.TotalManCount;
			var boatName = "boat_sail_on";
			var bannerKey = __instance.PartyBase.LeaderHero?.ClanBanner?.Serialize();
			var bannerComponentKey = "campaign_flag";
			// Troop count picks the mesh: under 40 keeps boat_sail_on, 40 to 79 uses rot_boat1, 80
			// to 149 uses rot_boat3 and 150 or more uses rot_boat2; for example, 95 men gives
			// rot_boat3.
			if (totalManCount >= 40 && totalManCount < 80)
			{
				boatName = "rot_boat1";
			}
			else if (totalManCount >= 80 && totalManCount < 150)
			{
				boatName = "rot_boat3";
			}
			else if (totalManCount >= 150)
			{
				boatName = "rot_boat2";
			}

			// Scales the boat child to a quarter of the parent entity's size.
			identity.rotation.ApplyScaleLocal(0.25f);
			gameEntity.SetFrame(ref identity);
			metaMesh = MetaMesh.GetCopy(boatName, true, false);
			gameEntity.AddMultiMesh(metaMesh, true);
			if (!string.IsNullOrEmpty(bannerKey))
			{
				// The cached banner component is reused only when its key equals this banner code
				// plus the flag suffix.
				if (____cachedBannerComponent.Item1 == bannerKey + bannerComponentKey)
				{
					entity.AddComponent(____cachedBannerComponent.Item2);
				}

				try
				{
					// GetBannerOfCharacter is private, so it is called by reflection as a static
					// method; if the call throws, the method returns before the boat child is
					// attached.
					gameEntity.AddMultiMesh((MetaMesh)AccessTools.Method(typeof(PartyVisual), "GetBannerOfCharacter").Invoke(null, new object[] { new Banner(bannerKey), bannerComponentKey }), true);
				}
				catch
				{
					return;
				}
			}

			entity.AddChild(gameEntity);
			__instance.HumanAgentVisuals?.Reset();
			__instance.MountAgentVisuals?.Reset();
			__instance.CaravanMountAgentVisuals?.Reset();
			// After their Reset calls, the three agent visual properties are set to null by
			// reflection, which clears the party's agent visuals while the boat is shown.
			AccessTools.Property(typeof(PartyVisual), "HumanAgentVisuals").SetValue(__instance, null);
			AccessTools.Property(typeof(PartyVisual), "MountAgentVisuals").SetValue(__instance, null);
			AccessTools.Property(typeof(PartyVisual), "CaravanMountAgentVisuals").SetValue(__instance, null);
		}
		else if (Campaign.Current.MapSceneWrapper.GetTerrainTypeAtPosition(__instance.Position) != TerrainType.Fording &&
		         entity.ChildCount > 0)
		{
			// A party that has left fording terrain but still carries a child is flagged dirty so
			// that its visual is rebuilt.
			__instance.PartyBase.SetVisualAsDirty();
		}
	}

	[HarmonyPrefix]
	[HarmonyPatch(typeof(CaravanBattleMissionHandler), "AfterStart")]
	private static bool Prefix(CaravanBattleMissionHandler __instance)
	{
		// Returning false skips the original AfterStart while the main party stands on fording
		// terrain.
		if (Campaign.Current.MapSceneWrapper.GetTerrainTypeAtPosition(MobileParty.MainParty.Position2D) == TerrainType.Fording)
		{
			return false;
		}

		var list = new[]
		{
			"Fork_River_Island",
			"island_battle_map",
			"ROT_battle_scene_wall_north",
			"ROT_battle_scene_wall_south",
			"ROT_battle_scene_eastwatch_north",
			"ROT_battle_scene_eastwatch_south"
		};
		// The listed scenes also skip the original; every other case lets it run.
		if (list.Contains(__instance.Mission.SceneName))
		{
			return false;
		}

		return true;
	}
}
