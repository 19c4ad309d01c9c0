using Pridaren.VectorMath;

namespace Pridaren.Dom
{
    /// <summary>Helpers for Dom objects; also extension methods (domObject.GetVector())</summary>
    public static class DomObjectUtil
    {
        /// <summary>Gets the vector an object holds as its value (a list of three floats); zero for null or no value</summary>
        public static Vec3F GetVector(this DomObject domObject)
        {
            float[] values = domObject != null ? domObject.Value as float[] : null;
            return values != null && values.Length >= 3 ? new Vec3F(values) : new Vec3F();
        }

        /// <summary>Sets the object's value to the vector (a list of three floats)</summary>
        public static void SetVector(this DomObject domObject, Vec3F vector)
        {
            domObject.Value = new float[] { vector.X, vector.Y, vector.Z };
        }
    }
}
