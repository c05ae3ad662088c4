// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Library
{
    public struct MatrixFrame
    {
        public Mat3 rotation;
        public Vec3 origin;

        public static MatrixFrame Identity => new MatrixFrame(Mat3.Identity, new Vec3(0f, 0f, 0f, 1f));

        public MatrixFrame(Mat3 rot, Vec3 o)
        {
            rotation = rot;
            origin = o;
        }

        public void Elevate(float a)
        {
            origin += rotation.u * a;
        }

        public void Strafe(float a)
        {
            origin += rotation.s * a;
        }

        public void Rotate(float radian, Vec3 axis)
        {
            rotation.RotateAboutAnArbitraryVector(axis, radian);
        }

        public Vec3 GetScale()
        {
            return rotation.GetScaleVector();
        }

        public void Scale(Vec3 scalingVector)
        {
            rotation.ApplyScaleLocal(scalingVector);
        }

        public override string ToString()
        {
            return "origin " + origin + " s " + rotation.s + " f " + rotation.f + " u " + rotation.u;
        }
    }
}
