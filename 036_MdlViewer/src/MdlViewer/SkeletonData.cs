/*
 * Loads a joint hierarchy from a text file and keeps, for each joint, a local pose plus derived
 * world, bind, inverse-bind and skinning matrices. Load parses the joints and links each one to
 * its parent. It then runs UpdateMatrices on the unposed skeleton, freezes those world matrices
 * and their inverses as the bind pose, and fills the skinning matrices. FromPoints instead takes
 * new world positions and rebuilds each joint's orientation from how the directions to nearby
 * joints moved since the bind pose, then refreshes the skinning matrices. RenderSelf draws each
 * joint's axes with immediate-mode GL.
 */
using System.Collections.Generic;
using System.IO;

using OpenTK;
using OpenTK.Graphics.OpenGL;

using Home.Model.Load;

namespace MdlViewer
{
    public class SkeletonData
    {
        public class Joint
        {
            public uint name;
            public uint parent;

            public OpenTK.Quaternion bindRotation;
            public OpenTK.Vector3 bindTranslation;

            public OpenTK.Quaternion rotation;
            public OpenTK.Vector3 translation;

            public OpenTK.Matrix4 bindMatrix;
            public OpenTK.Matrix4 inverseBindMatrix;
            public OpenTK.Matrix4 matrix;
            public OpenTK.Matrix4 skinningMatrix;

            public List<uint> children;
        }

        public List<Joint> m_joints;

        public static SkeletonData Load (string filename)
        {
            int i;

            SkeletonData skeletonData;
            using (System.IO.StreamReader sr = new System.IO.StreamReader (filename))
            {
                string line;

                skeletonData = new SkeletonData ();
                skeletonData.m_joints = new List<Joint> ();

                while ((line = sr.ReadLine ()) != null)
                {
                    List<string> strings;
                    ExtractStrings (line, out strings);

                    // Only lines that split into exactly nine space-separated tokens become
                    // joints; anything else, including lines with doubled spaces, is ignored.
                    if (strings.Count == 9)
                    {
                        Joint joint = new Joint ();
                        joint.children = new List<uint> ();

                        // The name is parsed as hexadecimal and the parent as a decimal index into
                        // the joint list; UpdateMatrices treats uint.MaxValue as having no parent.
                        LoadUtils.ParseHexUInt (strings[0], out joint.name);
                        LoadUtils.ParseUInt (strings[1], out joint.parent);

                        float rotationW, rotationX, rotationY, rotationZ;
                        LoadUtils.ParseFloat (strings[2], out rotationW);
                        LoadUtils.ParseFloat (strings[3], out rotationX);
                        LoadUtils.ParseFloat (strings[4], out rotationY);
                        LoadUtils.ParseFloat (strings[5], out rotationZ);

                        LoadUtils.ParseFloat (strings[6], out joint.bindTranslation.X);
                        LoadUtils.ParseFloat (strings[7], out joint.bindTranslation.Y);
                        LoadUtils.ParseFloat (strings[8], out joint.bindTranslation.Z);

                        joint.bindRotation = new OpenTK.Quaternion (rotationW, rotationX, rotationY, rotationZ);
                        joint.rotation = joint.bindRotation;
                        joint.translation = joint.bindTranslation;

                        skeletonData.m_joints.Add (joint);
                    }
                }

                // Joint 0 is never added as anyone's child; each later joint needs a parent index
                // inside the list, or the lookup throws.
                for (i = 1; i < skeletonData.m_joints.Count; ++i)
                {
                    skeletonData.m_joints[(int)skeletonData.m_joints[i].parent].children.Add ((uint)i);
                }

                skeletonData.UpdateMatrices ();

                // The unposed world matrices become the bind matrices, and their inverses later
                // cancel the bind pose in the skinning matrices.
                for (i = 0; i < skeletonData.m_joints.Count; ++i)
                {
                    skeletonData.m_joints[i].bindMatrix = skeletonData.m_joints[i].matrix;
                    skeletonData.m_joints[i].inverseBindMatrix = OpenTK.Matrix4.Invert (skeletonData.m_joints[i].matrix);
                }
            }

            // Because matrix still equals bindMatrix here, each skinning matrix starts out as
            // roughly the identity.
            skeletonData.UpdateSkinningMatrices ();

            return skeletonData;
        }

        /// <summary>
        /// Walks joints in list order and reads the parent's matrix as already updated, so parents
        /// must come before their children. OpenTK multiplies row vectors, so Mult(local,
        /// parentWorld) applies the local transform before the parent's world transform.
        /// </summary>
        public void UpdateMatrices ()
        {
            for (int i = 0; i < m_joints.Count; ++i)
            {
                uint parent = m_joints[i].parent;

                if (parent != uint.MaxValue)
                {
                    m_joints[i].matrix = OpenTK.Matrix4.Mult (CalcJointMatrix (i), m_joints[(int)parent].matrix);
                }
                else
                {
                    m_joints[i].matrix = CalcJointMatrix (i);
                }
            }
        }

        public void UpdateSkinningMatrices ()
        {
            for (int i = 0; i < m_joints.Count; ++i)
            {
                m_joints[i].skinningMatrix = OpenTK.Matrix4.Mult (m_joints[i].inverseBindMatrix, m_joints[i].matrix);
            }
        }

        public OpenTK.Matrix4 CalcJointMatrix (int idx)
        {
            OpenTK.Vector3 axis;
            float angle;

            m_joints[idx].rotation.ToAxisAngle (out axis, out angle);

            // A zero-length axis falls back to UnitX, so CreateFromAxisAngle gets a direction it
            // can normalize.
            if (axis.Length == 0.0f)
            {
                axis = OpenTK.Vector3.UnitX;
            }

            OpenTK.Matrix4 result;

            OpenTK.Matrix4.CreateFromAxisAngle (axis, angle, out result);
            result.Row3 = new Vector4 (m_joints[idx].translation.X, m_joints[idx].translation.Y, m_joints[idx].translation.Z, 1.0f);

            return result;
        }

        public void SimpleAnim ()
        {
        }

        /// <summary>
        /// Points are indexed like m_joints, one per joint. All positions go into Row3 first, so
        /// the orientation pass sees the new layout for every neighbour. The rotation and
        /// translation fields are left unchanged.
        /// </summary>
        public void FromPoints (OpenTK.Vector3[] points)
        {
            int i, j, k;

            for (i = 0; i < m_joints.Count; ++i)
            {
                m_joints[i].matrix.Row3 = new Vector4 (points[i].X, points[i].Y, points[i].Z, 1.0f);
            }

            for (i = 0; i < m_joints.Count; ++i)
            {
                int d;

                OpenTK.Vector3 xaxis = new Vector3 (0.0f, 0.0f, 0.0f);
                OpenTK.Vector3 yaxis = new Vector3 (0.0f, 0.0f, 0.0f);
                OpenTK.Vector3 zaxis = new Vector3 (0.0f, 0.0f, 0.0f);

                Joint jointU = m_joints[i];

                Joint j1 = jointU;
                Joint j2 = null;
                List<Joint> queue = new List<Joint> ();
                int iter = 0;

                j2 = j1;
                queue.Add (j1);

                // Each round steps one joint further up the parent chain and one generation
                // further down the descendants, adding each joint it reaches through SumThingy.
                // The search stops once two sums exceed length 1 or both directions run out. For
                // example, for a leaf whose parent is the root, round one adds the parent and
                // nothing below, and round two ends the search.
                while (CountZeroAxes (ref xaxis, ref yaxis, ref zaxis) < 2 && (j2 != null || queue.Count > 0))
                {
                    if (j2 != null)
                    {
                        if (j2.parent != uint.MaxValue)
                        {
                            j2 = m_joints[(int)j2.parent];
                            SumThingy (jointU, j2, ref xaxis, ref yaxis, ref zaxis);
                        }
                        else
                        {
                            j2 = null;
                        }
                    }

                    int count = queue.Count;

                    for (d = 0; d < count; ++d)
                    {
                        Joint qJo = queue[d];
                        for (k = 0; k < qJo.children.Count; ++k)
                        {
                            queue.Add (m_joints[(int)qJo.children[k]]);
                        }
                    }

                    // Removing the generation just expanded leaves only its children, so the queue
                    // holds one depth level; the joint itself is never summed.
                    queue.RemoveRange (0, count);

                    for (d = 0; d < queue.Count; ++d)
                    {
                        SumThingy (jointU, queue[d], ref xaxis, ref yaxis, ref zaxis);
                    }

                    iter++;
                }

                BuildRotation (ref jointU.matrix, xaxis, yaxis, zaxis);
            }

            // Skinning matrices come straight from these world matrices; calling UpdateMatrices
            // would rebuild them from the unchanged rotation and translation.
            UpdateSkinningMatrices ();
        }

        /// <summary>
        /// Returns how many of the three sums are longer than epsilon 1.0, which is the value the
        /// search loop compares against 2.
        /// </summary>
        private int CountZeroAxes (ref Vector3 xaxis, ref Vector3 yaxis, ref Vector3 zaxis)
        {
            float epsilon = 1.0f;

            return ((xaxis.Length <= epsilon ? 0 : 1) + (yaxis.Length <= epsilon ? 0 : 1) + (zaxis.Length <= epsilon ? 0 : 1));
        }

        /// <summary>
        /// Draws three lines from each joint's position in Row3, along Row0, Row1 and Row2 scaled
        /// by 0.1, in red, green and blue; does nothing before a skeleton is loaded.
        /// </summary>
        public void RenderSelf ()
        {
            if (m_joints == null)
            {
                return;
            }

            GL.Color4 (1, 1, 1, 1);
            GL.Begin (BeginMode.Lines);

            for (uint i = 0; i < m_joints.Count; ++i)
            {
                Vector3 v0 = new Vector3 (m_joints[(int)i].matrix.Row3);

                GL.Color4 (1.0f, 0.0f, 0.0f, 1.0f);
                GL.Vertex3 (v0);
                GL.Vertex3 (v0 + new Vector3 (m_joints[(int)i].matrix.Row0) * 0.1f);

                GL.Color4 (0.0f, 1.0f, 0.0f, 1.0f);
                GL.Vertex3 (v0);
                GL.Vertex3 (v0 + new Vector3 (m_joints[(int)i].matrix.Row1) * 0.1f);

                GL.Color4 (0.0f, 0.0f, 1.0f, 1.0f);
                GL.Vertex3 (v0);
                GL.Vertex3 (v0 + new Vector3 (m_joints[(int)i].matrix.Row2) * 0.1f);
            }

            GL.End ();
        }

        /// <summary>
        /// Weights the current world-space direction toward the other joint by the projection of
        /// its bind-pose direction onto each of this joint's bind axes. For example, a bind
        /// direction along this joint's bind X axis adds its new direction wholly to xaxis and
        /// nothing to yaxis or zaxis.
        /// </summary>
        private static void SumThingy (Joint thisJ, Joint parentJ, ref Vector3 xaxis, ref Vector3 yaxis, ref Vector3 zaxis)
        {
            Vector3 parentOS = Vector3.Normalize (new Vector3 (parentJ.bindMatrix.Row3 - thisJ.bindMatrix.Row3));
            Vector3 parentWS = Vector3.Normalize (new Vector3 (parentJ.matrix.Row3 - thisJ.matrix.Row3));

            xaxis = xaxis + parentWS * Vector3.Dot (parentOS, new Vector3 (thisJ.bindMatrix.Row0));
            yaxis = yaxis + parentWS * Vector3.Dot (parentOS, new Vector3 (thisJ.bindMatrix.Row1));
            zaxis = zaxis + parentWS * Vector3.Dot (parentOS, new Vector3 (thisJ.bindMatrix.Row2));
        }

        /// <summary>
        /// Turns the three weighted sums into an orthonormal basis. The longest axis is kept, the
        /// shortest is rebuilt as the cross product of the other two, and the middle one is rebuilt
        /// from the longest and the new shortest. All three are then normalized into rows 0 to 2
        /// with a zero fourth component, and Row3 is left as it was.
        /// </summary>
        private static void BuildRotation (ref Matrix4 m, Vector3 xaxis, Vector3 yaxis, Vector3 zaxis)
        {
            Vector3[] axes =
            {
                xaxis,
                yaxis,
                zaxis
            };

            // Find largest and smallest axes.
            int smallest, largest, middle, i;

            smallest = largest = 0;
            for (i = 1; i < 3; ++i)
            {
                if (axes[i].Length < axes[smallest].Length)
                {
                    smallest = i;
                }
                else if (axes[i].Length > axes[largest].Length)
                {
                    largest = i;
                }
            }

            // When all three lengths are equal, neither branch fires and both indices stay 0;
            // moving largest to the next index keeps the three indices distinct.
            if (largest == smallest)
            {
                largest = (smallest + 1) % 3;
            }

            middle = 3 - smallest - largest;

            // Slot the other two axes into their unused dimensions.
            int[] bc =
            {
                1, 2, 0
            };
            int[] cb =
            {
                2, 0, 1
            };

            // bc and cb give the next and previous index cyclically, so x = y × z, y = z × x and z
            // = x × y, which keeps the basis right-handed.
            axes[smallest] = Vector3.Cross (axes[bc[smallest]], axes[cb[smallest]]);
            axes[middle] = Vector3.Cross (axes[bc[middle]], axes[cb[middle]]);

            // Normalize all the axes.
            xaxis = Vector3.Normalize (axes[0]);
            yaxis = Vector3.Normalize (axes[1]);
            zaxis = Vector3.Normalize (axes[2]);

            // Build the rotation matrix.
            m.Row0 = new Vector4 (xaxis.X, xaxis.Y, xaxis.Z, 0.0f);
            m.Row1 = new Vector4 (yaxis.X, yaxis.Y, yaxis.Z, 0.0f);
            m.Row2 = new Vector4 (zaxis.X, zaxis.Y, zaxis.Z, 0.0f);
        }

        /// <summary>
        /// Peels tokens off the end at each last space: for "a b c" it inserts "c", then "b", then
        /// the remainder "a" at the front. Consecutive spaces give empty tokens, and a line without
        /// spaces yields a single token.
        /// </summary>
        private static void ExtractStrings (string text, out List<string> strings)
        {
            strings = new List<string> ();

            int i;
            while ((i = text.LastIndexOf (' ')) != -1)
            {
                strings.Insert (0, text.Substring (i + 1));
                text = text.Substring (0, i);
            }

            strings.Insert (0, text);
        }
    }
}
