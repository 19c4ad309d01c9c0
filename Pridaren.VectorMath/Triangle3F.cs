/*
 * Holds a triangle as three corner points V0, V1 and V2, stored exactly as given with no checks or
 * derived data.
 */
using System;

namespace Pridaren.VectorMath
{
    /// <summary>A triangle by its three corners.</summary>
    [Serializable]
    public struct Triangle3F
    {
        public Vec3F V0;
        public Vec3F V1;
        public Vec3F V2;

        public Triangle3F(Vec3F v0, Vec3F v1, Vec3F v2)
        {
            V0 = v0;
            V1 = v1;
            V2 = v2;
        }
    }
}
