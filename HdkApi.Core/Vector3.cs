/*
 * A mutable triple of X, Y and Z floats; the attributes declare its scripting access and
 * documentation entry.
 */
using Home.Scripting.Attributes;

namespace HdkApi.Core.Maths
{
    [HdkAccess(HdkAccessType.Public)]
    [HdkClassDoc("Vector3", "A position or direction: X, Y and Z")]
    public class Vector3
    {
        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
    }
}
