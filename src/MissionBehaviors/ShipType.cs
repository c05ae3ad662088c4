/*
 * Marks whether a ship belongs to the attacking or the defending side in a mission.
 */
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace ROT.MissionBehaviors
{
	enum ShipType
	{
		Attacker,
		Defender
	}
}
