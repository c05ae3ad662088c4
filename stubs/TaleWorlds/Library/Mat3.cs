// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.Library
{
    public struct Mat3
    {
        public Vec3 s;
        public Vec3 f;
        public Vec3 u;

        public static Mat3 Identity => new Mat3(new Vec3(1f, 0f, 0f), new Vec3(0f, 1f, 0f), new Vec3(0f, 0f, 1f));

        public Mat3(Vec3 s, Vec3 f, Vec3 u)
        {
            this.s = s;
            this.f = f;
            this.u = u;
        }

        public static Mat3 CreateMat3WithForward(ref Vec3 direction)
        {
            Vec3 forward = direction.NormalizedCopy();
            Vec3 side = Math.Abs(forward.z) > 0.999f ? new Vec3(1f, 0f, 0f) : Vec3.CrossProduct(forward, new Vec3(0f, 0f, 1f));
            side.Normalize();
            Vec3 up = Vec3.CrossProduct(side, forward);
            up.Normalize();
            return new Mat3(side, forward, up);
        }

        public void RotateAboutSide(float a)
        {
            float c = (float)Math.Cos(a);
            float sn = (float)Math.Sin(a);
            Vec3 nf = f * c + u * sn;
            u = u * c - f * sn;
            f = nf;
        }

        public void RotateAboutForward(float a)
        {
            float c = (float)Math.Cos(a);
            float sn = (float)Math.Sin(a);
            Vec3 ns = s * c - u * sn;
            u = u * c + s * sn;
            s = ns;
        }

        public void RotateAboutUp(float a)
        {
            float c = (float)Math.Cos(a);
            float sn = (float)Math.Sin(a);
            Vec3 ns = s * c + f * sn;
            f = f * c - s * sn;
            s = ns;
        }

        public void RotateAboutAnArbitraryVector(Vec3 axis, float a)
        {
            s.RotateAboutAnArbitraryVector(axis, a);
            f.RotateAboutAnArbitraryVector(axis, a);
            u.RotateAboutAnArbitraryVector(axis, a);
        }

        public Vec3 GetEulerAngles()
        {
            Vec3 nf = f.NormalizedCopy();
            Vec3 ns = s.NormalizedCopy();
            Vec3 nu = u.NormalizedCopy();
            return new Vec3((float)Math.Asin(Math.Max(-1f, Math.Min(1f, nf.z))), (float)Math.Atan2(-ns.z, nu.z), (float)Math.Atan2(-nf.x, nf.y));
        }

        public void ApplyEulerAngles(Vec3 eulerAngles)
        {
            RotateAboutUp(eulerAngles.z);
            RotateAboutSide(eulerAngles.x);
            RotateAboutForward(eulerAngles.y);
        }

        public void ApplyScaleLocal(float scaleAmount)
        {
            s *= scaleAmount;
            f *= scaleAmount;
            u *= scaleAmount;
        }

        public void ApplyScaleLocal(Vec3 scaleAmountXYZ)
        {
            s *= scaleAmountXYZ.x;
            f *= scaleAmountXYZ.y;
            u *= scaleAmountXYZ.z;
        }

        public Vec3 GetScaleVector()
        {
            return new Vec3(s.Length, f.Length, u.Length);
        }
    }
}
