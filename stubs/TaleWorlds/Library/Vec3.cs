// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.Library
{
    public struct Vec3
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public static readonly Vec3 Zero = new Vec3(0f, 0f, 0f);
        public static readonly Vec3 Up = new Vec3(0f, 0f, 1f);

        public Vec3(float x = 0f, float y = 0f, float z = 0f, float w = -1f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public Vec3(Vec2 xy, float z = 0f, float w = -1f)
            : this(xy.x, xy.y, z, w)
        {
        }

        public float X => x;
        public float Y => y;
        public float Z => z;
        public Vec2 AsVec2 => new Vec2(x, y);
        public float Length => (float)Math.Sqrt(x * x + y * y + z * z);
        public float LengthSquared => x * x + y * y + z * z;

        public float Normalize()
        {
            float length = Length;
            if (length > 1E-05f)
            {
                x /= length;
                y /= length;
                z /= length;
            }
            return length;
        }

        public Vec3 NormalizedCopy()
        {
            Vec3 v = this;
            v.Normalize();
            return v;
        }

        public float Distance(Vec3 v)
        {
            return (this - v).Length;
        }

        public float DistanceSquared(Vec3 v)
        {
            return (this - v).LengthSquared;
        }

        public static float DotProduct(Vec3 a, Vec3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static Vec3 CrossProduct(Vec3 a, Vec3 b)
        {
            return new Vec3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public void RotateAboutZ(float a)
        {
            float c = (float)Math.Cos(a);
            float s = (float)Math.Sin(a);
            float nx = x * c - y * s;
            y = x * s + y * c;
            x = nx;
        }

        public void RotateAboutAnArbitraryVector(Vec3 axis, float a)
        {
            axis.Normalize();
            float c = (float)Math.Cos(a);
            float s = (float)Math.Sin(a);
            Vec3 v = this;
            Vec3 r = v * c + CrossProduct(axis, v) * s + axis * (DotProduct(axis, v) * (1f - c));
            x = r.x;
            y = r.y;
            z = r.z;
        }

        public static float AngleBetweenTwoVectors(Vec3 v1, Vec3 v2)
        {
            float lengths = v1.Length * v2.Length;
            if (lengths < 1E-05f)
            {
                return 0f;
            }
            float cos = DotProduct(v1, v2) / lengths;
            return (float)Math.Acos(Math.Max(-1f, Math.Min(1f, cos)));
        }

        public static Vec3 Slerp(Vec3 start, Vec3 end, float percent)
        {
            float dot = Math.Max(-1f, Math.Min(1f, DotProduct(start, end)));
            float theta = (float)Math.Acos(dot) * percent;
            Vec3 relative = end - start * dot;
            relative.Normalize();
            return start * (float)Math.Cos(theta) + relative * (float)Math.Sin(theta);
        }

        public static Vec3 operator +(Vec3 a, Vec3 b)
        {
            return new Vec3(a.x + b.x, a.y + b.y, a.z + b.z, -1f);
        }

        public static Vec3 operator -(Vec3 a, Vec3 b)
        {
            return new Vec3(a.x - b.x, a.y - b.y, a.z - b.z, -1f);
        }

        public static Vec3 operator -(Vec3 v)
        {
            return new Vec3(-v.x, -v.y, -v.z, -1f);
        }

        public static Vec3 operator *(Vec3 v, float f)
        {
            return new Vec3(v.x * f, v.y * f, v.z * f, -1f);
        }

        public static Vec3 operator *(float f, Vec3 v)
        {
            return new Vec3(v.x * f, v.y * f, v.z * f, -1f);
        }

        public static Vec3 operator /(Vec3 v, float f)
        {
            return new Vec3(v.x / f, v.y / f, v.z / f, -1f);
        }

        public static bool operator ==(Vec3 a, Vec3 b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(Vec3 a, Vec3 b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Vec3 v && v == this;
        }

        public override int GetHashCode()
        {
            return (x.GetHashCode() * 397 ^ y.GetHashCode()) * 397 ^ z.GetHashCode();
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }
}
