/*
 * Static geometry helpers for map positions, plus one helper that places a character in a
 * settlement location. IsBeyondTheWall tests a point against a two-segment line through three
 * fixed points, using the sign of RelationToLine, and also requires the point to lie north of a
 * fixed southern limit. DistanceToLine projects a point onto a segment, clamps the projection to
 * the ends, and returns both the distance and the closest point. AddToLocation ignores null inputs
 * and characters already present before it builds the agent data.
 */
using System;
using System.Linq;
using SandBox;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.AgentOrigins;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace ROT.Misc
{
    public static class ROTUtilities
    {
        /// <summary>
        /// Start, middle and end form the two segments, start to middle and middle to end, that
        /// IsBeyondTheWall tests against.
        /// </summary>
        public static readonly Vec2 _wallStart = new Vec2(391f, 1082f);

        public static readonly Vec2 _wallMiddle = new Vec2(424f, 1100f);

        public static readonly Vec2 _wallEnd = new Vec2(560f, 1100f);

        public static readonly Vec2 _wallSouthernLimit = new Vec2(388f, 1075f);

        public static bool IsBeyondTheWall(this Vec2 pos)
        {
            // A point counts when it is on the negative side of either segment and its Y exceeds
            // the southern limit. Example: p (391, 1200) gives 0*18 - 118*33 = -3894 on the first
            // segment, and 1200 > 1075, so it is beyond.
            return (RelationToLine(_wallStart, _wallMiddle, pos) < 0 || RelationToLine(_wallMiddle, _wallEnd, pos) < 0) && IsNorthOfPoint(pos, _wallSouthernLimit);
        }

        public static bool IsNorthOfPoint(this Vec2 pos, Vec2 isNorthOf)
        {
            return pos.Y > isNorthOf.Y;
        }

        public static bool IsSouthOfPoint(Vec2 pos, Vec2 isSouthOf)
        {
            return pos.Y < isSouthOf.Y;
        }

        public static bool IsEastOfPoint(this Vec2 pos, Vec2 isEastOf)
        {
            return pos.X > isEastOf.X;
        }

        public static bool IsWestOfPoint(Vec2? pos, Vec2 isWestOf)
        {
            // With a null position the lifted comparison is false.
            return pos?.X < isWestOf.X;
        }

        public static float RelationToLine(Vec2 start, Vec2 end, Vec2 p)
        {
            // This is the negative of the usual cross product of (end - start) and (p - start): it
            // is zero on the line and its sign gives the side. Example: start (0,0), end (10,0)
            // and p (5,3) give 5*0 - 3*10 = -30.
            return (p.X - start.X) * (end.Y - start.Y) - (p.Y - start.Y) * (end.X - start.X);
        }

        public static double DistanceToLine(this Vec2 pt, Vec2 p1, Vec2 p2, out Vec2 closest)
        {
            float dx = p2.X - p1.X;
            float dy = p2.Y - p1.Y;
            if (dx == 0 && dy == 0)
            {
                // It's a point not a line segment.
                closest = p1;
                dx = pt.X - p1.X;
                dy = pt.Y - p1.Y;
                return Math.Sqrt(dx * dx + dy * dy);
            }

            // Calculate the t that minimizes the distance.
            var t = ((pt.X - p1.X) * dx + (pt.Y - p1.Y) * dy) / (dx * dx + dy * dy);

            // See if this represents one of the segment's
            // end points or a point in the middle.
            if (t < 0)
            {
                closest = new Vec2(p1.X, p1.Y);
                dx = pt.X - p1.X;
                dy = pt.Y - p1.Y;
            }
            else if (t > 1)
            {
                closest = new Vec2(p2.X, p2.Y);
                dx = pt.X - p2.X;
                dy = pt.Y - p2.Y;
            }
            else
            {
                // Example: p1 (0,0), p2 (10,0) and pt (4,3) give t = 40/100 = 0.4, so closest is
                // (4,0) and the distance is 3.
                closest = new Vec2(p1.X + t * dx, p1.Y + t * dy);
                dx = pt.X - closest.X;
                dy = pt.Y - closest.Y;
            }

            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Adds the character to the location unless it is already there.
        /// </summary>
        public static void AddToLocation(Location location, CharacterObject character, string spawnTag)
        {
            // Presence is checked by comparing each existing location character's Character with
            // == against the new one, and a null location or character returns without change.
            if (location == null || character == null || location.GetCharacterList().Any(c => c.Character == character))
                return;

            // The monster is looked up from the character's race with the "_settlement" suffix.
            AgentData agentData = new AgentData(new SimpleAgentOrigin(character))
                .Monster(FaceGen.GetMonsterWithSuffix(character.Race, "_settlement"));
            location.AddCharacter(new LocationCharacter(agentData, SandBoxManager.Instance.AgentBehaviorManager.AddFixedCharacterBehaviors,
                spawnTag, true, LocationCharacter.CharacterRelations.Neutral, null, true, false, null, false, false, true));
        }
    }
}
