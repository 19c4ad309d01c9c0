/*
 * Finds the smallest axis-aligned box around a set of points and turns it into a centre and
 * radius. Call Reset first, then Add each point, then CalcBoundSphere.
 */
using System;

namespace MdlViewer
{
    /// <summary>
    /// Axis-aligned box, grown point by point; the view frames the camera on its bounding sphere.
    /// </summary>
    public struct BoxBound
    {
        public float MinX, MinY, MinZ;
        public float MaxX, MaxY, MaxZ;

        public void Reset()
        {
            MinX = MinY = MinZ = float.MaxValue;
            MaxX = MaxY = MaxZ = float.MinValue;
        }

        public void Add(float x, float y, float z)
        {
            MinX = Math.Min(MinX, x); MinY = Math.Min(MinY, y); MinZ = Math.Min(MinZ, z);
            MaxX = Math.Max(MaxX, x); MaxY = Math.Max(MaxY, y); MaxZ = Math.Max(MaxZ, z);
        }

        public void CalcBoundSphere(out float x, out float y, out float z, out float size)
        {
            // The box is still inverted after Reset with no points added, so this returns a unit
            // sphere at the origin.
            if (MinX > MaxX)
            {
                x = y = z = 0.0f;
                size = 1.0f;
                return;
            }
            x = (MinX + MaxX) * 0.5f;
            y = (MinY + MaxY) * 0.5f;
            z = (MinZ + MaxZ) * 0.5f;
            float dx = MaxX - x, dy = MaxY - y, dz = MaxZ - z;
            // The size is half the box diagonal: a box from 0 to 2 on each axis gives centre
            // (1,1,1) and size √3 ≈ 1.73.
            size = (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }
}
