/*
 * Loads a joint hierarchy from a text file, poses it and draws each joint's axes with OpenGL. Load
 * reads one joint per nine-field line and links children to parents. It then runs UpdateMatrices
 * once, and the resulting world matrices become the bind matrices and their inverses. After that,
 * a caller changes current rotations or translations, then calls UpdateMatrices and
 * UpdateSkinningMatrices in that order, as SimpleAnim does. FromPoints instead takes world
 * positions directly and rebuilds each joint's axes from how its neighbours have moved; all
 * matrices keep axes in rows 0 to 2 and position in row 3.
 */
using System;
using System.Collections.Generic;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using OpenTK.Graphics;
using IO = System.IO;

namespace MdlViewer
{
    /// <summary>
    /// Every method indexes joints by their position in m_joints, which is also the value stored in
    /// parent and children.
    /// </summary>
    public class SkeletonData
    {
        /// <summary>
        /// Holds a bind pose that is fixed after Load and a current pose that the update methods
        /// turn into matrices.
        /// </summary>
        public class Joint
        {
            /// <summary>
            /// Read as hexadecimal text; only stored, never used by the matrix code.
            /// </summary>
            public UInt32 name;
            /// <summary>
            /// Index into m_joints of the parent; uint.MaxValue marks a joint with no parent in
            /// UpdateMatrices and FromPoints.
            /// </summary>
            public UInt32 parent;
            public Quaternion bindRotation;
            public Vector3 bindTranslation;
            /// <summary>
            /// Current local rotation and translation relative to the parent; Load starts them
            /// equal to the bind values.
            /// </summary>
            public Quaternion rotation;
            public Vector3 translation;
            /// <summary>
            /// World matrix of the bind pose, copied once in Load; SumThingy reads its rows as rest
            /// axes and rest position.
            /// </summary>
            public Matrix4 bindMatrix;
            public Matrix4 inverseBindMatrix;
            /// <summary>
            /// World matrix of the current pose.
            /// </summary>
            public Matrix4 matrix;
            /// <summary>
            /// inverseBindMatrix times matrix, so it stays identity while a joint sits in its bind
            /// pose.
            /// </summary>
            public Matrix4 skinningMatrix;
            /// <summary>
            /// Indices of child joints, filled by Load and walked one generation at a time by
            /// FromPoints.
            /// </summary>
            public List<UInt32> children;
        }
        public List<Joint> m_joints;

        /// <summary>
        /// Lines with exactly nine space-separated fields become joints in file order: hex name,
        /// parent index, rotation x y z w, translation x y z. Any other line is skipped, and two
        /// adjacent spaces add an empty field and change the count.
        /// </summary>
        public static SkeletonData Load(string filename)
        {
            SkeletonData ret;

            using (IO.StreamReader rdr = new IO.StreamReader(filename))
            {
                ret = new SkeletonData();
                ret.m_joints = new List<Joint>();

                string line;
                while((line = rdr.ReadLine()) != null)
                {
                    List<string> strings;
                    ExtractStrings(line, out strings);

                    if(strings.Count == 9)
                    {
                        Joint j = new Joint();
                        j.children = new List<UInt32>();

                        LoadUtils.ParseHexUInt(strings[0], out j.name);
                        LoadUtils.ParseUInt(strings[1], out j.parent);

                        float qx, qy, qz, qw;
                        LoadUtils.ParseFloat(strings[2], out qx);
                        LoadUtils.ParseFloat(strings[3], out qy);
                        LoadUtils.ParseFloat(strings[4], out qz);
                        LoadUtils.ParseFloat(strings[5], out qw);
                        j.bindRotation = new Quaternion(qx, qy, qz, qw);
                        LoadUtils.ParseFloat(strings[6], out j.bindTranslation.X);
                        LoadUtils.ParseFloat(strings[7], out j.bindTranslation.Y);
                        LoadUtils.ParseFloat(strings[8], out j.bindTranslation.Z);
                        // The current pose starts as the bind pose, so the first UpdateMatrices
                        // below produces the bind matrices.
                        j.rotation = j.bindRotation;
                        j.translation = j.bindTranslation;

                        ret.m_joints.Add(j);
                    }
                }

                // Joint 0 is treated as the root and gets no parent link; every other parent index
                // must name an existing joint or the lookup throws.
                for(int i = 1 /* skip root joint */; i < ret.m_joints.Count; ++i)
                {
                    ret.m_joints[(int)ret.m_joints[i].parent].children.Add((UInt32)i);
                }

                // The bind and inverse bind matrices are copied from this first pass, so it must
                // run before the loop.
                ret.UpdateMatrices();
                for(int i = 0; i < ret.m_joints.Count; ++i)
                {
                    ret.m_joints[i].bindMatrix = ret.m_joints[i].matrix;
                    ret.m_joints[i].inverseBindMatrix = Matrix4.Invert(ret.m_joints[i].matrix);
                }
            }

            // With the current pose equal to the bind pose, every skinning matrix starts at
            // identity, up to rounding.
            ret.UpdateSkinningMatrices();
            return ret;
        }

        /// <summary>
        /// Builds world matrices in one forward pass by multiplying each local matrix by the
        /// parent's world matrix. That is only right when every parent comes earlier in m_joints
        /// than its children, since the parent's matrix is read as already updated in this pass.
        /// </summary>
        public void UpdateMatrices()
        {
            for(int i = 0; i < m_joints.Count; ++i)
            {
                uint p = m_joints[i].parent;
                if(p != uint.MaxValue)
                {
                    m_joints[i].matrix = Matrix4.Mult( CalcJointMatrix(i), m_joints[(int)p].matrix );
                }
                else
                {
                    m_joints[i].matrix = CalcJointMatrix(i);
                }
            }
        }

        /// <summary>
        /// Must run after any change to matrix; the inverse bind matrix comes first, so a point is
        /// taken from bind space back to joint space and then out to the current pose.
        /// </summary>
        public void UpdateSkinningMatrices()
        {
            for (int i = 0; i < m_joints.Count; ++i)
            {
                m_joints[i].skinningMatrix = Matrix4.Mult( m_joints[i].inverseBindMatrix, m_joints[i].matrix );
            }
        }

        /// <summary>
        /// Local matrix from the current rotation (rows 0 to 2) and translation (row 3).
        /// </summary>
        public Matrix4 CalcJointMatrix(int idx)
        {
            Vector3 axis;
            float angle;
            m_joints[idx].rotation.ToAxisAngle(out axis, out angle);
            // An identity rotation gives a zero axis with a zero angle; any unit axis then yields
            // the same identity, and UnitX avoids rotating about a zero-length axis.
            if(axis.Length == 0.0f)
            {
                axis = Vector3.UnitX;
            }

            Matrix4 mat = Matrix4.Rotate(axis, angle);
            mat.Row3 = new Vector4(m_joints[idx].translation.X, m_joints[idx].translation.Y, m_joints[idx].translation.Z, 1.0f);
            return mat;
        }

        private float m_timer = 0.0f;
        /// <summary>
        /// Adds 0.01 radians per call to a rotation about Y on the joint at index 21, then
        /// refreshes both matrix sets; the skeleton needs at least 22 joints.
        /// </summary>
        public void SimpleAnim()
        {
            m_timer += 0.01f;
            m_joints[21].rotation = Quaternion.FromAxisAngle(new Vector3(0.0f, 1.0f, 0.0f), m_timer);
            UpdateMatrices();
            UpdateSkinningMatrices();
        }

        /// <summary>
        /// points[i] is the new world position of joint i, so the array needs an entry for each
        /// joint. Only world matrices change; local rotation and translation are untouched, so a
        /// later UpdateMatrices replaces this result.
        /// </summary>
        public void FromPoints(Vector3[] points)
        {
            for(int i = 0; i < m_joints.Count; ++i)
            {
                m_joints[i].matrix.Row3 = new Vector4(points[i].X, points[i].Y, points[i].Z, 1.0f);
            }

            // All positions are set first, so each joint's axes are judged against its neighbours'
            // new positions.
            for(int i = 0; i < m_joints.Count; ++i)
            {
                Vector3 xaxis = new Vector3(0.0f, 0.0f, 0.0f);
                Vector3 yaxis = new Vector3(0.0f, 0.0f, 0.0f);
                Vector3 zaxis = new Vector3(0.0f, 0.0f, 0.0f);

                Joint thisJoint = m_joints[i];
                Joint parentJoint = thisJoint;

                int counter = 0;

                List<Joint> queue = new List<Joint>();
                queue.Add(thisJoint);
                // Searches outwards one ancestor and one generation of descendants per pass. It
                // adds each visited joint to the three axes until two are longer than 1.0 or no
                // ancestors or descendants remain.
                while(CountZeroAxes(ref xaxis, ref yaxis, ref zaxis) < 2 && (parentJoint != null || queue.Count > 0))
                {
                    //do up
                    if(parentJoint != null)
                    {
                        if(parentJoint.parent != uint.MaxValue)
                        {
                            parentJoint = m_joints[(int)parentJoint.parent];
                            SumThingy(thisJoint, parentJoint, ref xaxis, ref yaxis, ref zaxis);
                        }
                        else
                        {
                            parentJoint = null;
                        }
                    }

                    //do down
                    int queueSize = queue.Count;
                    // queue holds one generation; its children are appended and the old entries
                    // removed, leaving the next generation down.
                    for(int j = 0; j < queueSize; ++j)
                    {
                        Joint j2 = queue[j];
                        for(int k = 0; k < j2.children.Count; ++k)
                        {
                            queue.Add(m_joints[(int)j2.children[k]]);
                        }
                    }
                    queue.RemoveRange(0, queueSize);

                    for(int j = 0; j < queue.Count; ++j)
                    {
                        SumThingy(thisJoint, queue[j], ref xaxis, ref yaxis, ref zaxis);
                    }

                    ++counter;
                }

                // Overwrites rows 0 to 2 only; row 3 keeps the position set above.
                BuildRotation(ref thisJoint.matrix, xaxis, yaxis, zaxis);
            }

            UpdateSkinningMatrices();
        }


        /// <summary>
        /// Returns how many of the three axes are longer than 1.0; FromPoints stops once this
        /// reaches 2.
        /// </summary>
        private int CountZeroAxes(ref Vector3 xaxis, ref Vector3 yaxis, ref Vector3 zaxis)
        {
            const float epsilon = 1.0f;
            return (xaxis.Length <= epsilon ? 0 : 1) + (yaxis.Length <= epsilon ? 0 : 1) + (zaxis.Length <= epsilon ? 0 : 1);
        }

        public void RenderSelf()
        {
            if (m_joints == null)
            {
                return;
            }

            GL.Color4(1, 1, 1, 1);
            GL.Begin(BeginMode.Lines);
            for(uint i = 0; i < m_joints.Count; ++i)
            {
                Vector3 pos = new Vector3(m_joints[(int)i].matrix.Row3);
                GL.Color4(1.0f, 0.0f, 0.0f, 1.0f);
                GL.Vertex3(pos);
                GL.Vertex3(pos + new Vector3(m_joints[(int)i].matrix.Row0) * 0.1f);
                GL.Color4(0.0f, 1.0f, 0.0f, 1.0f);
                GL.Vertex3(pos);
                GL.Vertex3(pos + new Vector3(m_joints[(int)i].matrix.Row1) * 0.1f);
                GL.Color4(0.0f, 0.0f, 1.0f, 1.0f);
                GL.Vertex3(pos);
                GL.Vertex3(pos + new Vector3(m_joints[(int)i].matrix.Row2) * 0.1f);
            }
            GL.End();
        }

        /// <summary>
        /// restDiff is the unit direction to the other joint in the bind pose and curDiff that
        /// direction now. Each bind axis receives curDiff scaled by how far restDiff lay along it.
        /// Example: a neighbour lying exactly along the bind X row adds curDiff to xaxis and
        /// nothing to the others.
        /// </summary>
        private static void SumThingy(Joint thisJ, Joint parentJ, ref Vector3 xaxis, ref Vector3 yaxis, ref Vector3 zaxis)
        {
            Vector3 restDiff = Vector3.Normalize(new Vector3(parentJ.bindMatrix.Row3 - thisJ.bindMatrix.Row3));
            Vector3 curDiff = Vector3.Normalize(new Vector3(parentJ.matrix.Row3 - thisJ.matrix.Row3));

            xaxis = xaxis + curDiff * Vector3.Dot(restDiff, new Vector3(thisJ.bindMatrix.Row0));
            yaxis = yaxis + curDiff * Vector3.Dot(restDiff, new Vector3(thisJ.bindMatrix.Row1));
            zaxis = zaxis + curDiff * Vector3.Dot(restDiff, new Vector3(thisJ.bindMatrix.Row2));
        }

        /// <summary>
        /// Turns three rough axes into an orthonormal basis that keeps the longest one's direction.
        /// The shortest is replaced by the cross product of the other two, then the middle one by
        /// the cross product of the longest and the new shortest. Example: lengths x=5, y=3, z=4
        /// give s=1, l=0, m0=2; y becomes z×x, then z becomes x×y.
        /// </summary>
        private static void BuildRotation(ref Matrix4 m, Vector3 xaxis, Vector3 yaxis, Vector3 zaxis)
        {
            Vector3[] unscaledvectors = { xaxis, yaxis, zaxis };

            //pick the min/max. we start at index 1.
            int s = 0, l = 0;
            // Each index passes exactly one of the two tests against the starting index 0, so s
            // and l always differ and 3 - s - l is the remaining index.
            for (int i = 1; i < 3; ++i)
            {
                if (unscaledvectors[i].Length < unscaledvectors[s].Length)
                {
                    s = i;
                }
                else if (unscaledvectors[i].Length >= unscaledvectors[l].Length)
                {
                    l = i;
                }
            }

            int m0 = 3 - s - l;
            // For each index, m1 and m2 give the other two in cyclic order, so every cross product
            // keeps x, y, z right-handed.
            int[] m1 = new int[] { 1, 2, 0 };
            int[] m2 = new int[] { 2, 0, 1 };

            unscaledvectors[s] = Vector3.Cross(unscaledvectors[m1[s]], unscaledvectors[m2[s]]);
            unscaledvectors[m0] = Vector3.Cross(unscaledvectors[m1[m0]], unscaledvectors[m2[m0]]);

            xaxis = Vector3.Normalize(unscaledvectors[0]);
            yaxis = Vector3.Normalize(unscaledvectors[1]);
            zaxis = Vector3.Normalize(unscaledvectors[2]);
            m.Row0 = new Vector4(xaxis.X, xaxis.Y, xaxis.Z, 0.0f);
            m.Row1 = new Vector4(yaxis.X, yaxis.Y, yaxis.Z, 0.0f);
            m.Row2 = new Vector4(zaxis.X, zaxis.Y, zaxis.Z, 0.0f);
        }

        /// <summary>
        /// Repeatedly cuts off the text after the last space; "a b" gives "a", "b". Adjacent spaces
        /// yield empty entries, and text without spaces gives one entry.
        /// </summary>
        private static void ExtractStrings(string text, out List<string> strings)
        {
            strings = new List<string>();
            int ctr;
            while((ctr = text.LastIndexOf(' ')) != -1)
            {
                strings.Insert(0, text.Substring(ctr+1));
                text = text.Substring(0, ctr);
            }
            strings.Insert(0, text);
        }
    }
}
