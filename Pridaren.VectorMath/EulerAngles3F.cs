using System;

namespace Pridaren.VectorMath
{
    /// <summary>Rotations about X, Y and Z (radians) applied in a given order.</summary>
    [Serializable]
    public struct EulerAngles3F
    {
        public Vec3F Angles;
        public EulerAngleOrder Order;

        public EulerAngles3F(Vec3F angles, EulerAngleOrder order)
        {
            Angles = angles;
            Order = order;
        }

        /// <summary>The rotation as a matrix: the axes' rotations multiplied in Order.</summary>
        public Matrix4F GetMatrix()
        {
            var result = new Matrix4F();
            foreach (char axis in Order.ToString())
            {
                var rotation = new Matrix4F();
                if (axis == 'X')
                    rotation.RotX(Angles.X);
                else if (axis == 'Y')
                    rotation.RotY(Angles.Y);
                else
                    rotation.RotZ(Angles.Z);
                result.Mul(result, rotation);
            }
            return result;
        }

        /// <summary>The angles that give the same rotation when applied in XYZ order.</summary>
        public Vec3F CalculateOrderedAngles()
        {
            Vec3F angles;
            GetMatrix().GetEulerAngles(out angles.X, out angles.Y, out angles.Z);
            return angles;
        }
    }
}
