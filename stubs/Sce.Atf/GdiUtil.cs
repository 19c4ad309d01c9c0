// Stand-in for Sce.Atf.GdiUtil of the Authoring Tools Framework (outside code that no registry
// serves); written from its callers: points and rectangles through a GDI+ matrix and its inverse,
// and images embedded in the calling assembly.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Sce.Atf
{
    public static class GdiUtil
    {
        /// <summary>A matrix that scales by the factor, then moves by the offset.</summary>
        public static Matrix GetTransform(Point offset, float scale)
        {
            return new Matrix(scale, 0, 0, scale, offset.X, offset.Y);
        }

        public static PointF Transform(Matrix m, PointF p)
        {
            var points = new[] { p };
            m.TransformPoints(points);
            return points[0];
        }

        public static Point Transform(Matrix m, Point p)
        {
            PointF q = Transform(m, (PointF)p);
            return new Point((int)Math.Round(q.X), (int)Math.Round(q.Y));
        }

        /// <summary>The bounds of the transformed rectangle's corners.</summary>
        public static RectangleF Transform(Matrix m, RectangleF r)
        {
            var points = new[] { r.Location, new PointF(r.Right, r.Bottom) };
            m.TransformPoints(points);
            return RectangleF.FromLTRB(
                Math.Min(points[0].X, points[1].X), Math.Min(points[0].Y, points[1].Y),
                Math.Max(points[0].X, points[1].X), Math.Max(points[0].Y, points[1].Y));
        }

        public static Rectangle Transform(Matrix m, Rectangle r)
        {
            return Rectangle.Round(Transform(m, (RectangleF)r));
        }

        public static PointF InverseTransform(Matrix m, PointF p)
        {
            return Transform(Inverse(m), p);
        }

        public static Point InverseTransform(Matrix m, Point p)
        {
            return Transform(Inverse(m), p);
        }

        public static RectangleF InverseTransform(Matrix m, RectangleF r)
        {
            return Transform(Inverse(m), r);
        }

        public static Rectangle InverseTransform(Matrix m, Rectangle r)
        {
            return Transform(Inverse(m), r);
        }

        private static Matrix Inverse(Matrix m)
        {
            Matrix inverse = m.Clone();
            inverse.Invert();
            return inverse;
        }

        /// <summary>The image embedded under that name in the calling assembly (or any loaded one); null if there is none.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Image GetImage(string name)
        {
            Image image = Load(Assembly.GetCallingAssembly(), name);
            if (image != null)
                return image;
            foreach (Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                image = Load(assembly, name);
                if (image != null)
                    return image;
            }
            return null;
        }

        private static Image Load(Assembly assembly, string name)
        {
            using (Stream stream = assembly.GetManifestResourceStream(name))
            {
                if (stream == null)
                    return null;
                using (Bitmap loaded = new Bitmap(stream))
                    return new Bitmap(loaded);
            }
        }
    }
}
