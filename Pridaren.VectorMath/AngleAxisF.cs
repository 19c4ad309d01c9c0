using System;

namespace Pridaren.VectorMath
{
    /// <summary>A rotation of Angle radians about an Axis, right-handed.</summary>
    [Serializable]
    public struct AngleAxisF
    {
        public float Angle;
        public Vec3F Axis;

        public AngleAxisF(float angle, Vec3F axis)
        {
            Angle = angle;
            Axis = axis;
        }
    }
}
