namespace Pridaren.VectorMath
{
    /// <summary>The order in which rotations about the axes are applied, first axis first.</summary>
    public enum EulerAngleOrder
    {
        XYZ,
        XZY,
        YXZ,
        YZX,
        ZXY,
        ZYX,
    }
}
