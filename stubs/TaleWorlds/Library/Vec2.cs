// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.Library
{
    public struct Vec2
    {
        public float x;
        public float y;

        public static readonly Vec2 Zero = new Vec2(0f, 0f);

        public Vec2(float a, float b)
        {
            x = a;
            y = b;
        }

        public float X => x;
        public float Y => y;
        public float Length => (float)Math.Sqrt(x * x + y * y);
        public float LengthSquared => x * x + y * y;

        public Vec3 ToVec3(float z = 0f)
        {
            return new Vec3(x, y, z);
        }

        public float Distance(Vec2 v)
        {
            return (this - v).Length;
        }

        public float DistanceSquared(Vec2 v)
        {
            return (this - v).LengthSquared;
        }

        public float Normalize()
        {
            float length = Length;
            if (length > 1E-05f)
            {
                x /= length;
                y /= length;
            }
            return length;
        }

        public Vec2 Normalized()
        {
            Vec2 v = this;
            v.Normalize();
            return v;
        }

        public static Vec2 operator +(Vec2 a, Vec2 b)
        {
            return new Vec2(a.x + b.x, a.y + b.y);
        }

        public static Vec2 operator -(Vec2 a, Vec2 b)
        {
            return new Vec2(a.x - b.x, a.y - b.y);
        }

        public static Vec2 operator -(Vec2 v)
        {
            return new Vec2(-v.x, -v.y);
        }

        public static Vec2 operator *(Vec2 v, float f)
        {
            return new Vec2(v.x * f, v.y * f);
        }

        public static Vec2 operator *(float f, Vec2 v)
        {
            return new Vec2(v.x * f, v.y * f);
        }

        public static Vec2 operator /(Vec2 v, float f)
        {
            return new Vec2(v.x / f, v.y / f);
        }

        public static bool operator ==(Vec2 a, Vec2 b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Vec2 a, Vec2 b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Vec2 v && v == this;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() * 397 ^ y.GetHashCode();
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }
}
