/*
 * Stores a 4x4 float transform as a flat row-major array, and builds, combines, inverts and
 * applies it to points, directions, normals and planes. The builders (SetIdentity, the Set
 * overloads, Scale, Rotation and RotX/RotY/RotZ) overwrite the whole matrix instead of composing
 * with it, and composing is left to Mul or operator *. Mul, Invert and Transpose compute into a
 * new array and then swap it into M, which lets an operand be this matrix. Invert and
 * TransformNormal both use the private double-precision Gauss-Jordan routine, and both throw
 * InvalidOperationException for a near-singular matrix. Points are transformed with w = 1 and no
 * perspective divide, directions with w = 0, and normals by the inverse transpose.
 */
using System;

namespace Pridaren.VectorMath
{
    /// <summary>
    /// A 4x4 transform for row vectors (p' = p * M), stored by rows in M: the translation is in
    /// M41, M42, M43 (M[12], M[13], M[14]). A * B applies A first, then B. A new matrix is the
    /// identity.
    /// </summary>
    [Serializable]
    public class Matrix4F
    {
        /// <summary>
        /// Row-major storage: the element at row r, column c sits at r*4+c, so rows 0–2 hold the X,
        /// Y and Z axes and row 3 holds the translation. Mul, Invert and Transpose assign a new
        /// array here, so a reference taken from M earlier stops following this matrix.
        /// </summary>
        public float[] M = new float[16];

        public Matrix4F()
        {
            // Without this call the new matrix would be all zeros, because the field initializer
            // only allocates the array.
            SetIdentity();
        }

        public Matrix4F(Matrix4F other)
        {
            // Copies the elements into this matrix's own array, so later changes to other do not
            // show here.
            Set(other);
        }

        public Matrix4F(params float[] values)
        {
            // Only the first 16 values are copied, and Array.Copy throws ArgumentException when
            // fewer than 16 are passed.
            Array.Copy(values, M, 16);
        }

        /// <summary>A translation.</summary>
        public Matrix4F(Vec3F translation)
        {
            Set(translation);
        }

        /// <summary>A rotation.</summary>
        public Matrix4F(AngleAxisF rotation)
        {
            Set(rotation);
        }

        /// <summary>
        /// Builds a new instance on every read, so a caller may modify the result without affecting
        /// any other identity.
        /// </summary>
        public static Matrix4F Identity { get { return new Matrix4F(); } }

        #region Elements

        public float M11 { get { return M[0]; } set { M[0] = value; } }
        public float M12 { get { return M[1]; } set { M[1] = value; } }
        public float M13 { get { return M[2]; } set { M[2] = value; } }
        public float M14 { get { return M[3]; } set { M[3] = value; } }
        public float M21 { get { return M[4]; } set { M[4] = value; } }
        public float M22 { get { return M[5]; } set { M[5] = value; } }
        public float M23 { get { return M[6]; } set { M[6] = value; } }
        public float M24 { get { return M[7]; } set { M[7] = value; } }
        public float M31 { get { return M[8]; } set { M[8] = value; } }
        public float M32 { get { return M[9]; } set { M[9] = value; } }
        public float M33 { get { return M[10]; } set { M[10] = value; } }
        public float M34 { get { return M[11]; } set { M[11] = value; } }
        public float M41 { get { return M[12]; } set { M[12] = value; } }
        public float M42 { get { return M[13]; } set { M[13] = value; } }
        public float M43 { get { return M[14]; } set { M[14] = value; } }
        public float M44 { get { return M[15]; } set { M[15] = value; } }

        /// <summary>
        /// The getters return copies. The setters go through SetRow and write only the first three
        /// elements of the row, so the fourth column (M14, M24, M34, M44) keeps its value.
        /// </summary>
        public Vec3F XAxis { get { return new Vec3F(M[0], M[1], M[2]); } set { SetRow(0, value); } }
        public Vec3F YAxis { get { return new Vec3F(M[4], M[5], M[6]); } set { SetRow(1, value); } }
        public Vec3F ZAxis { get { return new Vec3F(M[8], M[9], M[10]); } set { SetRow(2, value); } }
        public Vec3F Translation { get { return new Vec3F(M[12], M[13], M[14]); } set { SetRow(3, value); } }
        public float XTranslation { get { return M[12]; } set { M[12] = value; } }
        public float YTranslation { get { return M[13]; } set { M[13] = value; } }
        public float ZTranslation { get { return M[14]; } set { M[14] = value; } }

        /// <summary>
        /// Unlike M itself, the result is a copy, so changes to it never reach the matrix.
        /// </summary>
        public float[] ToArray() { return (float[])M.Clone(); }
        #endregion

        #region Setting

        public void SetIdentity()
        {
            // Clears all 16 elements first, so no earlier rotation, translation or fourth-column
            // terms survive.
            Array.Clear(M, 0, 16);
            M[0] = M[5] = M[10] = M[15] = 1;
        }

        public void Set(Matrix4F other)
        {
            Array.Copy(other.M, M, 16);
        }

        /// <summary>Sets the sixteen elements in the order of M.</summary>
        public void Set(float m0, float m1, float m2, float m3, float m4, float m5, float m6, float m7,
            float m8, float m9, float m10, float m11, float m12, float m13, float m14, float m15)
        {
            new[] { m0, m1, m2, m3, m4, m5, m6, m7, m8, m9, m10, m11, m12, m13, m14, m15 }.CopyTo(M, 0);
        }

        /// <summary>Makes this a translation.</summary>
        public void Set(Vec3F translation)
        {
            // Resets first, so any rotation or scale already here is dropped rather than combined
            // with the translation.
            SetIdentity();
            Translation = translation;
        }

        /// <summary>Makes this a rotation.</summary>
        public void Set(AngleAxisF rotation)
        {
            // Normalizing keeps the axis length from scaling the result. A zero axis stays zero,
            // which leaves cos(angle) on the diagonal and zeros elsewhere.
            Vec3F a = Vec3F.Normalize(rotation.Axis);
            float c = (float)Math.Cos(rotation.Angle), s = (float)Math.Sin(rotation.Angle), t = 1 - c;
            SetIdentity();
            // Rows 0–2 receive the rotated X, Y and Z axes. Example: axis (0,0,1) with angle π/2
            // gives c=0, s=1, t=1, so M12=1 and M21=-1, and the point (1,0,0) maps to (0,1,0), the
            // same as RotZ(π/2).
            M[0] = t * a.X * a.X + c;       M[1] = t * a.X * a.Y + s * a.Z; M[2] = t * a.X * a.Z - s * a.Y;
            M[4] = t * a.X * a.Y - s * a.Z; M[5] = t * a.Y * a.Y + c;       M[6] = t * a.Y * a.Z + s * a.X;
            M[8] = t * a.X * a.Z + s * a.Y; M[9] = t * a.Y * a.Z - s * a.X; M[10] = t * a.Z * a.Z + c;
        }

        /// <summary>Makes this a scaling.</summary>
        public void Scale(Vec3F scale)
        {
            // Replaces the whole matrix with a scaling instead of scaling what is already here, so
            // any translation and rotation are lost.
            SetIdentity();
            M[0] = scale.X;
            M[5] = scale.Y;
            M[10] = scale.Z;
        }

        public void Scale(float scale)
        {
            Scale(new Vec3F(scale, scale, scale));
        }

        /// <summary>Makes this a rotation of angle radians about X.</summary>
        /// <summary>Sets this to the rotation of the angles (radians) about X, then Y, then Z.</summary>
        public void Rotation(Vec3F angles)
        {
            // Builds the XYZ-order Euler matrix and copies all of its elements over this one.
            Set(new EulerAngles3F(angles, EulerAngleOrder.XYZ).GetMatrix());
        }

        public void RotX(double angle)
        {
            // The angle arrives as a double, and only its sine and cosine are narrowed to float.
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            SetIdentity();
            // Example: at π/2, M23=1 and M32=-1, so (0,1,0) maps to (0,0,1).
            M[5] = c; M[6] = s; M[9] = -s; M[10] = c;
        }

        public void RotY(double angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            SetIdentity();
            // The sine signs are mirrored relative to RotX and RotZ: at π/2, (1,0,0) maps to
            // (0,0,-1) and (0,0,1) maps to (1,0,0).
            M[0] = c; M[2] = -s; M[8] = s; M[10] = c;
        }

        public void RotZ(double angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            SetIdentity();
            // At π/2, (1,0,0) maps to (0,1,0) and (0,1,0) maps to (-1,0,0).
            M[0] = c; M[1] = s; M[4] = -s; M[5] = c;
        }

        public static Matrix4F CreateTranslation(Vec3F translation)
        {
            return new Matrix4F(translation);
        }

        public static Matrix4F RotAxisRH(Vec3F axis, float angle)
        {
            // The rotation is built by Set(AngleAxisF), which normalizes the axis.
            return new Matrix4F(new AngleAxisF(angle, axis));
        }
        #endregion

        #region Arithmetic

        /// <summary>Sets this to a * b (a applied first); either may be this matrix.</summary>
        public void Mul(Matrix4F a, Matrix4F b)
        {
            // No element is overwritten while it may still be read, because results go to a
            // scratch array that replaces M only at the end.
            var r = new float[16];
            // Element (i, j) is row i of a dotted with column j of b. With row vectors, p * (a *
            // b) = (p * a) * b, which is why a acts first.
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i * 4 + j] = a.M[i * 4] * b.M[j] + a.M[i * 4 + 1] * b.M[4 + j]
                        + a.M[i * 4 + 2] * b.M[8 + j] + a.M[i * 4 + 3] * b.M[12 + j];
            M = r;
        }

        public static Matrix4F Multiply(Matrix4F a, Matrix4F b)
        {
            // The identity set by the constructor is thrown away, because Mul replaces the whole
            // array.
            var r = new Matrix4F();
            r.Mul(a, b);
            return r;
        }

        public static Matrix4F operator *(Matrix4F a, Matrix4F b) { return Multiply(a, b); }

        /// <summary>Sets this to the inverse of m; throws for a singular matrix.</summary>
        public void Invert(Matrix4F m)
        {
            // Inverse reads all of m.M before M is reassigned, so m may be this matrix. If Inverse
            // throws, M is left as it was.
            M = Inverse(m.M);
        }

        public void Invert()
        {
            Invert(this);
        }

        public static Matrix4F Inverse(Matrix4F m)
        {
            var r = new Matrix4F();
            r.Invert(m);
            return r;
        }

        public void Transpose(Matrix4F m)
        {
            // Writes into a new array, as Mul does, so Transpose(this) gives the right result.
            var r = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[j * 4 + i] = m.M[i * 4 + j];
            M = r;
        }

        /// <summary>Sets this to m with its axes made unit length, keeping the translation.</summary>
        public void Normalize(Matrix4F m)
        {
            // Copying m first keeps its translation and fourth column. Each axis is then
            // normalized on its own, so the axes are not made perpendicular, and a zero-length
            // axis stays zero.
            Set(m);
            XAxis = Vec3F.Normalize(m.XAxis);
            YAxis = Vec3F.Normalize(m.YAxis);
            ZAxis = Vec3F.Normalize(m.ZAxis);
        }

        /// <summary>Sets this to m with its axes made unit length and at right angles (X kept, then Y).</summary>
        public void OrthoNormalize(Matrix4F m)
        {
            Vec3F x = Vec3F.Normalize(m.XAxis);
            // z = unit(x × Y) is perpendicular to both x and the original Y. If Y is parallel to
            // X, z and then y come out as zero.
            Vec3F z = Vec3F.Normalize(Vec3F.Cross(x, m.YAxis));
            // This y is already unit length because z and x are unit length and perpendicular.
            Vec3F y = Vec3F.Cross(z, x);
            // m was read in full above, so it may be this matrix. The copy also keeps m's
            // translation and fourth column.
            Set(m);
            XAxis = x;
            YAxis = y;
            ZAxis = z;
        }

        /// <summary>The lengths of the three axes.</summary>
        public Vec3F GetScale()
        {
            // Lengths are never negative, so a mirrored axis still reports a positive scale.
            return new Vec3F(XAxis.Length, YAxis.Length, ZAxis.Length);
        }

        /// <summary>The angles, in radians, of rotations about X, then Y, then Z that give this matrix's rotation.</summary>
        public void GetEulerAngles(out float x, out float y, out float z)
        {
            // Normalizing removes scale from the axes, so the elements read below are sines and
            // cosines. The translation plays no part.
            Matrix4F n = new Matrix4F();
            n.Normalize(this);
            // Rounding can push a normalized element slightly past ±1, and Asin would return NaN
            // there.
            float m13 = Math.Max(-1, Math.Min(1, n.M13));
            y = (float)Math.Asin(-m13);
            // Near ±1, cos(y) is almost zero and rotations about X and Z can no longer be told
            // apart. The else branch therefore puts the whole turn into x and sets z to 0.
            if (Math.Abs(m13) < 0.99999f)
            {
                // Example: RotZ(θ) has M13=0, M23=0, M33=1, M12=sin θ and M11=cos θ, which gives
                // x=0, y=0 and z=θ.
                x = (float)Math.Atan2(n.M23, n.M33);
                z = (float)Math.Atan2(n.M12, n.M11);
            }
            else
            {
                x = (float)Math.Atan2(-n.M32, n.M22);
                z = 0;
            }
        }
        #endregion

        #region Transforming

        /// <summary>The point transformed, translation included.</summary>
        public void Transform(Vec3F p, out Vec3F result)
        {
            // The fourth column is ignored and there is no divide by w, so projective matrices
            // need the Vec4F overload.
            result = new Vec3F(
                p.X * M[0] + p.Y * M[4] + p.Z * M[8] + M[12],
                p.X * M[1] + p.Y * M[5] + p.Z * M[9] + M[13],
                p.X * M[2] + p.Y * M[6] + p.Z * M[10] + M[14]);
        }

        public Vec3F Transform(Vec3F p)
        {
            Vec3F result;
            Transform(p, out result);
            return result;
        }

        /// <summary>The homogeneous point transformed.</summary>
        public void Transform(Vec4F p, out Vec4F result)
        {
            // All four columns are used, and W is returned as computed without any division.
            result = new Vec4F(
                p.X * M[0] + p.Y * M[4] + p.Z * M[8] + p.W * M[12],
                p.X * M[1] + p.Y * M[5] + p.Z * M[9] + p.W * M[13],
                p.X * M[2] + p.Y * M[6] + p.Z * M[10] + p.W * M[14],
                p.X * M[3] + p.Y * M[7] + p.Z * M[11] + p.W * M[15]);
        }

        /// <summary>The direction transformed, translation left out.</summary>
        public void TransformVector(Vec3F v, out Vec3F result)
        {
            // Equivalent to Transform with w = 0, so row 3 contributes nothing.
            result = new Vec3F(
                v.X * M[0] + v.Y * M[4] + v.Z * M[8],
                v.X * M[1] + v.Y * M[5] + v.Z * M[9],
                v.X * M[2] + v.Y * M[6] + v.Z * M[10]);
        }

        public Vec3F TransformVector(Vec3F v)
        {
            Vec3F result;
            TransformVector(v, out result);
            return result;
        }

        /// <summary>The plane transformed: its normal by the inverse transpose, a point of it as a point.</summary>
        public void Transform(Plane3F plane, out Plane3F result)
        {
            Vec3F normal, point;
            TransformNormal(plane.Normal, out normal);
            // Normal * Distance lies on the plane because Plane3F keeps Normal unit length. A
            // singular matrix makes TransformNormal throw.
            Transform(plane.Normal * plane.Distance, out point);
            result = new Plane3F(normal, point);
        }

        /// <summary>The surface normal transformed (by the inverse transpose), not made unit length.</summary>
        public void TransformNormal(Vec3F n, out Vec3F result)
        {
            // Inverts the whole matrix on every call and throws InvalidOperationException when it
            // is singular. The inverse's translation row is never read.
            float[] inv = Inverse(M);
            // Component i is n dotted with row i of the inverse, which is n times the inverse's
            // transpose in row-vector form.
            result = new Vec3F(
                n.X * inv[0] + n.Y * inv[1] + n.Z * inv[2],
                n.X * inv[4] + n.Y * inv[5] + n.Z * inv[6],
                n.X * inv[8] + n.Y * inv[9] + n.Z * inv[10]);
        }
        #endregion

        public override bool Equals(object obj)
        {
            var other = obj as Matrix4F;
            if (other == null)
                return false;
            // Elements are compared exactly, with no tolerance. A NaN element makes a matrix
            // unequal even to itself.
            for (int i = 0; i < 16; i++)
                if (M[i] != other.M[i])
                    return false;
            return true;
        }

        public override int GetHashCode()
        {
            // The hash uses all 16 elements in order, so it changes whenever the matrix does. A
            // matrix used as a dictionary key must not be modified.
            int hash = 0;
            foreach (float f in M)
                hash = hash * 31 + f.GetHashCode();
            return hash;
        }

        public override string ToString()
        {
            // The "R" format with the invariant culture writes each element so it parses back to
            // the same float, in M order, separated by single spaces.
            return string.Join(" ", Array.ConvertAll(M, f => f.ToString("R", System.Globalization.CultureInfo.InvariantCulture)));
        }

        private void SetRow(int row, Vec3F v)
        {
            // Only columns 0–2 of the row are written, and column 3 keeps its value.
            M[row * 4] = v.X;
            M[row * 4 + 1] = v.Y;
            M[row * 4 + 2] = v.Z;
        }

        /// <summary>Gauss-Jordan elimination with partial pivoting, in double precision.</summary>
        private static float[] Inverse(float[] m)
        {
            var a = new double[4, 8];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                    a[i, j] = m[i * 4 + j];
                a[i, 4 + i] = 1;
            }
            for (int col = 0; col < 4; col++)
            {
                // Partial pivoting: the row with the largest magnitude in this column, at or below
                // the diagonal, is swapped up to limit rounding error.
                int pivot = col;
                for (int r = col + 1; r < 4; r++)
                    if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
                        pivot = r;
                // Example: a row of zeros, or Scale(0), gives a zero pivot and this throws.
                if (Math.Abs(a[pivot, col]) < 1e-12)
                    throw new InvalidOperationException("The matrix has no inverse");
                for (int j = 0; j < 8; j++)
                {
                    double t = a[col, j]; a[col, j] = a[pivot, j]; a[pivot, j] = t;
                }
                double d = a[col, col];
                for (int j = 0; j < 8; j++)
                    a[col, j] /= d;
                // Clears this column in every other row, above the pivot as well as below, so no
                // back-substitution pass is needed.
                for (int r = 0; r < 4; r++)
                {
                    if (r == col)
                        continue;
                    double f = a[r, col];
                    for (int j = 0; j < 8; j++)
                        a[r, j] -= f * a[col, j];
                }
            }
            // Example: diag(2,2,2,1) gives pivots 2, 2, 2, 1 and a right half of
            // diag(0.5,0.5,0.5,1), narrowed back to float.
            var result = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    result[i * 4 + j] = (float)a[i, 4 + j];
            return result;
        }
    }
}
