/*
 * Locates screen planes in a velvabex XML document and derives their placement data. Extract finds
 * every material carrying a ScreenActive custom attribute and the single node whose mesh
 * primitives use that material as shader. It reads that node's transform and mesh text, builds a
 * matrix with GetTransform and hands the mesh strings to ProcessPoints. GetTransform and the
 * GetTranslation, GetRotation and GetScale trio share one rule: parse each text vector or fall
 * back to a default, compose with BuildMatrix, then apply the extra quarter-turn when
 * Extractor.Rotate is set. The trio each return one decomposed vector as an XPath node set built
 * by CreateReturnNodeVector, and GetOrder sorts a quad's corners by their texture coordinates.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using Pridaren.VectorMath;
using ExtractSceneExtras.Extensions;

namespace ExtractSceneExtras.ObjectExtractor
{
    partial class ScreenObjectExtractor : IObjectExtractor
    {
        #region Public Functions

        /// <summary>
        /// Returns false as soon as one material is shared by more than one node, leaving later
        /// materials unvisited. A material with no matching node is skipped, and true is returned
        /// otherwise, including when no material matches at all.
        /// </summary>
        public bool Extract(XmlDocument velvabex, XmlDocument scene)
        {
            // The first three expressions start at a material's name attribute, so '..' climbs to
            // the material element before reaching its customData.
            string xpath_exp_name               = "../velvabex:customData/velvabex:attribute[@name='Name']";
            string xpath_exp_applytogeometry    = "../velvabex:customData/velvabex:attribute/@value[../@name='ApplyToGeometry']";
            string xpath_exp_maptype            = "../velvabex:customData/velvabex:attribute[@name='MapType']";
            // Left open: Extract appends the quoted shader value and the closing bracket for each
            // material.
            string xpath_exp_find_sibling       = "//velvabex:node[velvabex:mesh/velvabex:vertexArray/velvabex:primitives/@shader=";

            // These and the expressions below are evaluated relative to the matched mesh node.
            string xpath_exp_translate          = "velvabex:translate";
            string xpath_exp_rotation           = "velvabex:rotEul";
            string xpath_exp_scale              = "velvabex:scale";

            string xpath_exp_type               = "velvabex:mesh/velvabex:vertexArray/velvabex:primitives/@type";
            string xpath_exp_position           = "velvabex:mesh/velvabex:vertexArray/velvabex:array[@name='position']";
            string xpath_exp_indices            = "velvabex:mesh/velvabex:vertexArray/velvabex:primitives/velvabex:indices";
            string xpath_exp_texc               = "velvabex:mesh/velvabex:vertexArray/velvabex:array[@name='map1']";
            string xpath_exp_primsCount         = "velvabex:mesh/velvabex:vertexArray/velvabex:primitives/@count";
            string xpath_exp_primsSizes         = "velvabex:mesh/velvabex:vertexArray/velvabex:primitives/velvabex:sizes";

            XmlNamespaceManager names = new XmlNamespaceManager(velvabex.NameTable);
            // Binds "velvabex" to the document's default namespace, since XPath cannot match
            // unprefixed names in a namespace.
            names.AddNamespace("velvabex", velvabex.DocumentElement.GetNamespaceOfPrefix(""));
            
            // Find materials that have a ScreenActive attribute
            XmlNodeList matNameList = velvabex.SelectNodes(
              "//velvabex:material/@name[../velvabex:customData/velvabex:attribute/@name='ScreenActive']"
              , names);

            // Each match is the name attribute node, so its Value is the material name and the
            // relative queries start from it.
            foreach (XmlNode matNameNode in matNameList)
            {
                string szMaterial = matNameNode.Value;

                // Try and get the name of the screen (variable/Uniform to set - not related to the mat/node/geometry name)
                XmlNode screenName = matNameNode.SelectSingleNode(xpath_exp_name, names);
                // Unlike the Name and MapType lookups, which return the attribute elements, this
                // returns the value attribute node itself.
                XmlNode applyToGeom = matNameNode.SelectSingleNode(xpath_exp_applytogeometry,  names);
                XmlNode mapType = matNameNode.SelectSingleNode(xpath_exp_maptype, names);

                // The shader attribute is expected to hold the material name behind a '|' prefix;
                // for material ScreenMat the query ends in @shader='|ScreenMat'].
                string xpath_test = xpath_exp_find_sibling + "'|" + szMaterial + "']";

                // Find the sibling (node that has the same shader) and check it for transform
                XmlNodeList siblingList = velvabex.SelectNodes(xpath_test, names);

                // Multiple nodes with the same material hmm
                if (siblingList.Count > 1)
                {
                    // Error does not stop the program in console mode; the false return is what
                    // reports the failure to the caller.
                    Program.Error("Error: Multiple screens with the same material.");
                    return false;
                }

                if (siblingList.Count == 0)
                {
                    continue;
                }

                // Each lookup runs its query once to test for null and again to read it, and a
                // missing element becomes a null string, which GetTransform treats like an empty
                // one. For attribute matches such as @type and @count, InnerText is the
                // attribute's value.
                string szTranslation    = (siblingList[0].SelectSingleNode(xpath_exp_translate, names) != null)?        siblingList[0].SelectSingleNode(xpath_exp_translate, names).InnerText   : null;
                string szRotation       = (siblingList[0].SelectSingleNode(xpath_exp_rotation, names) != null)?         siblingList[0].SelectSingleNode(xpath_exp_rotation, names).InnerText    : null;
                string szScale          = (siblingList[0].SelectSingleNode(xpath_exp_scale, names) != null)?            siblingList[0].SelectSingleNode(xpath_exp_scale, names).InnerText       : null;
                string type             = (siblingList[0].SelectSingleNode(xpath_exp_type, names) != null)?             siblingList[0].SelectSingleNode(xpath_exp_type, names).InnerText        : null;
                string szPositionArray  = (siblingList[0].SelectSingleNode(xpath_exp_position, names) != null)?         siblingList[0].SelectSingleNode(xpath_exp_position, names).InnerText    : null;
                string szIndicesArray   = (siblingList[0].SelectSingleNode(xpath_exp_indices, names) != null)?          siblingList[0].SelectSingleNode(xpath_exp_indices, names).InnerText     : null;
                string szMap            = (siblingList[0].SelectSingleNode(xpath_exp_texc, names) != null)?             siblingList[0].SelectSingleNode(xpath_exp_texc, names).InnerText        : null;
                string szPrimCount      = (siblingList[0].SelectSingleNode(xpath_exp_primsCount, names) != null)?       siblingList[0].SelectSingleNode(xpath_exp_primsCount, names).InnerText  : null;
                string szPrimSizes      = (siblingList[0].SelectSingleNode(xpath_exp_primsSizes, names) != null)?       siblingList[0].SelectSingleNode(xpath_exp_primsSizes, names).InnerText  : null;

                Matrix4F transform = GetTransform(szTranslation, szRotation, szScale);
                
                // ProcessPoints receives the raw text of the primitive type, the index list, the
                // positions and the map1 texture coordinates.
                ProcessPoints(type, szIndicesArray, szPositionArray, szMap);
            }
            return true;
        }

        public string Name
        {
            get { return "Screen Extractor"; }
        }

        /// <summary>
        /// Maps the four corners of a textured plane to the position indices they use. indices
        /// holds groups of stride values with the position index first and the texture coordinate
        /// index third, so stride must be at least 3; map holds U,V pairs. Slots 0 to 3 of the
        /// result hold bottom-left, top-right, bottom-right and top-left.
        /// </summary>
        static int[] GetOrder(string type, int[] indices, int stride, float[] map)
        {
            // in theory the winding order should be counter clockwise, and the first triangle in the set should have a texcoord
            // that is 0,0 while the other is 1,1. The other two coords should be mixed

            if (type == "POLYGONS")
            {
                // A POLYGONS plane must be one quad: four UV pairs and four index groups. Any type
                // other than POLYGONS or TRIANGLES skips both checks.
                if (map.Length != (2 * 4) || indices.Length / stride != 4)
                {
                    throw new System.SystemException("Screen: map1 has incorrect size - expecting 4 coords. Make sure screen texture is only applied to a plane.");
                }
            }
            else if (type == "TRIANGLES")
            {
                // Two triangles use 6 index groups over 4 shared UV pairs (8 floats).
                if (map.Length != (2 * 4) || indices.Length / stride != 6)
                {
                    throw new System.SystemException("Screen: map1 has incorrect size - expecting 4 coords. Make sure screen texture is only applied to a plane.");
                }
            }
            
            // mins collects UV indices whose U is below some other U, which is the left edge. max
            // collects those whose V is below some other V, which is the bottom edge. Each array
            // records at most two entries.
            int[] mins = new int[2];
            int minCount = 0;
            int[] max = new int[2];
            int maxCount = 0;
            // used keeps a UV index shared between groups, as in two triangles, from being tested
            // twice.
            List<int> used = new List<int>();

            // Starts at offset 2 and steps by stride, so only the texture coordinate index of each
            // group is read.
            for (int srcIndex = 2; srcIndex < indices.Length; srcIndex += stride)
            {
                int inIndex = indices[srcIndex];
                if (!used.Contains(inIndex))
                {
                    used.Add(inIndex);
                    int index = inIndex;
                    bool mind = false;
                    bool maxd = false;
                    // The walk starts at inIndex itself, which never passes the strict
                    // comparisons, then visits every other UV pair modulo the pair count. Example
                    // with map 0,0 1,0 1,1 0,1: pair 0 lands in both lists, pair 1 only in max,
                    // pair 3 only in mins and pair 2 in neither.
                    do 
                    {
                        if (map[(inIndex * 2)] < map[(index * 2)] && !mind && minCount < 2)
                        {
                            mins[minCount] = inIndex;
                            minCount++;
                            mind = true;
                        }
                        
                        if (map[(inIndex * 2) + 1] < map[(index * 2) + 1] && !maxd && maxCount < 2)
                        {
                            max[maxCount] = inIndex;
                            maxCount++;
                            maxd = true;
                        }

                        index = (index + 1) % (map.Length / 2);
                    } while (index != inIndex);
                }
            }


            // The ICollection views of the two arrays supply Contains for the classification
            // below.
            System.Collections.Generic.ICollection<int> coll = mins;
            System.Collections.Generic.ICollection<int> coll2 = max;
            int[] returnIndices = new int[4];
            // Each group's UV classification decides which slot receives its position index; a
            // corner repeated across triangles writes the same slot again. In the example above,
            // pair 0 fills slot 0, pair 2 slot 1, pair 1 slot 2 and pair 3 slot 3.
            for (int srcIndex = 2; srcIndex < indices.Length; srcIndex += stride)
            {
                int inIndex = indices[srcIndex];
                // The position index sits two places before the texture coordinate index in the
                // same group.
                int outIndex = indices[srcIndex - 2];


                // Marked in both lists means bottom left; only mins means top left, only max
                // means bottom right, neither means top right.
                if (coll.Contains(inIndex))
                {
                    if (coll2.Contains(inIndex))
                    {
                        // Bottom Left
                        returnIndices[0] = outIndex;
                    }
                    // Top Left
                    else returnIndices[3] = outIndex;
                }
                else if (coll2.Contains(inIndex))
                {
                    // Bottom Right
                    returnIndices[2] = outIndex;
                }
                // Top Right
                else returnIndices[1] = outIndex;
            }


            return returnIndices;
        }

        #endregion

        #region Private

        /// <summary>
        /// Null or empty text keeps the default of zero translation, zero rotation and unit scale.
        /// When Extractor.Rotate is set, the composed matrix is multiplied by a π/2 rotation about
        /// the X axis, the same step the three decomposing helpers below repeat.
        /// </summary>
        private Matrix4F GetTransform(string szTranslate, string szRotate, string szScale)
        {
            // defaults
            Vec3F translate = new Vec3F(0.0f, 0.0f, 0.0f);
            Vec3F rotate = new Vec3F(0.0f, 0.0f, 0.0f);
            Vec3F scaleF = new Vec3F(1.0f, 1.0f, 1.0f);

            if (szTranslate != "" && szTranslate != null)
            {
                translate = new Vec3F(Conversions.StringToFloatArray(szTranslate));
            }

            if (szRotate != "" && szRotate != null)
            {
                rotate = new Vec3F(Conversions.StringToFloatArray(szRotate));
            }

            if (szScale != "" && szScale != null)
            {
                scaleF = new Vec3F(Conversions.StringToFloatArray(szScale));
            }

            Matrix4F matrix = BuildMatrix(translate, rotate, scaleF);

            if (Extractor.Rotate)
            {
                Matrix4F rotationMatrix = new Matrix4F(new AngleAxisF((float)Math.PI / 2.0f, new Vec3F(1.0f, 0.0f, 0.0f)));
                matrix = Matrix4F.Multiply(matrix, rotationMatrix);
            }

            return matrix;
        }

        /// <summary>
        /// Composes the same matrix as GetTransform and returns only its translation, read from
        /// elements 12 to 14 of the flat matrix array, as a node set holding one translate element.
        /// Here only an empty string falls back to a default; null is handed to the parser.
        /// </summary>
        private static XPathNodeIterator GetTranslation(string szTranslate, string szRotate, string szScale)
        {

            // defaults
            Vec3F translate = new Vec3F(0.0f, 0.0f, 0.0f);
            Vec3F rotate = new Vec3F(0.0f, 0.0f, 0.0f);
            Vec3F scale = new Vec3F(1.0f, 1.0f, 1.0f);

            if (szTranslate != "")
            {
                translate = new Vec3F(Conversions.StringToFloatArray(szTranslate));
            }

            if (szRotate != "")
            {
                rotate = new Vec3F(Conversions.StringToFloatArray(szRotate));
            }

            if (szScale != "")
            {
                scale = new Vec3F(Conversions.StringToFloatArray(szScale));
            }

            // And this is how the scene file decoder is going to work it out - so just copy/paste
            Matrix4F matrix = BuildMatrix(translate, rotate, scale);

            if (Extractor.Rotate)
            {
                Matrix4F rotationMatrix = new Matrix4F(new AngleAxisF((float)Math.PI / 2.0f, new Vec3F(1.0f, 0.0f, 0.0f)));
                matrix = Matrix4F.Multiply(matrix, rotationMatrix);
            }

            // Reuses translate to carry the decomposed result.
            translate.Set(matrix.M[12], matrix.M[13], matrix.M[14]);

            return CreateReturnNodeVector("translate", translate);
        }

        /// <summary>
        /// Uses the same composition and returns Euler angles decomposed from the final matrix.
        /// With Extractor.Rotate set they include the extra X quarter-turn rather than echoing the
        /// input.
        /// </summary>
        private static XPathNodeIterator GetRotation(string szTranslate, string szRotate, string szScale)
        {
            // defaults
            Vec3F translate = new Vec3F(0.0f, 0.0f, 0.0f);
            Vec3F rotate = new Vec3F(0.0f, 0.0f, 0.0f);
            Vec3F scale = new Vec3F(1.0f, 1.0f, 1.0f);

            if (szTranslate != "")
            {
                translate = new Vec3F(Conversions.StringToFloatArray(szTranslate));
            }

            if (szRotate != "")
            {
                rotate = new Vec3F(Conversions.StringToFloatArray(szRotate));
            }

            if (szScale != "")
            {
                scale = new Vec3F(Conversions.StringToFloatArray(szScale));
            }

            // And this is how the scene file decoder is going to work it out - so just copy/paste
            Matrix4F matrix = BuildMatrix(translate, rotate, scale);

            if (Extractor.Rotate)
            {
                Matrix4F rotationMatrix = new Matrix4F(new AngleAxisF((float)Math.PI / 2.0f, new Vec3F(1.0f, 0.0f, 0.0f)));
                matrix = Matrix4F.Multiply(matrix, rotationMatrix);
            }

            matrix.GetEulerAngles(out rotate.X, out rotate.Y, out rotate.Z);

            return CreateReturnNodeVector("rotate", rotate);
        }

        /// <summary>
        /// Uses the same composition and returns the scale recovered from the final matrix rather
        /// than the input text.
        /// </summary>
        private static XPathNodeIterator GetScale(string szTranslate, string szRotate, string szScale)
        {
            // defaults
            Vec3F translate = new Vec3F(0.0f, 0.0f, 0.0f);
            Vec3F rotate = new Vec3F(0.0f, 0.0f, 0.0f);
            Vec3F scale = new Vec3F(1.0f, 1.0f, 1.0f);

            if (szTranslate != "")
            {
                translate = new Vec3F(Conversions.StringToFloatArray(szTranslate));
            }

            if (szRotate != "")
            {
                rotate = new Vec3F(Conversions.StringToFloatArray(szRotate));
            }

            if (szScale != "")
            {
                scale = new Vec3F(Conversions.StringToFloatArray(szScale));
            }

            // And this is how the scene file decoder is going to work it out - so just copy/paste
            Matrix4F matrix = BuildMatrix(translate, rotate, scale);

            if (Extractor.Rotate)
            {
                Matrix4F rotationMatrix = new Matrix4F(new AngleAxisF((float)Math.PI / 2.0f, new Vec3F(1.0f, 0.0f, 0.0f)));
                matrix = Matrix4F.Multiply(matrix, rotationMatrix);
            }

            scale = matrix.GetScale();

            return CreateReturnNodeVector("scale", scale);
        }

        /// <summary>
        /// Wraps a vector as a one-element node set: a new document whose root declares the home
        /// prefix and holds a single element named elementName in Extractor.HomeNamespace. That
        /// element's text is the three components separated by spaces, so (1, 2.5, 0) gives "1 2.5
        /// 0". The XPath then selects that element through the home prefix registered on the
        /// manager.
        /// </summary>
        private static XPathNodeIterator CreateReturnNodeVector(string elementName, Vec3F vector)
        {
            XmlDocument xdoc = new XmlDocument();
            XmlElement root = xdoc.CreateElement("root");
            XmlAttribute homeNamespace = xdoc.CreateAttribute("xmlns:home");
            homeNamespace.Value = Extractor.HomeNamespace;
            root.Attributes.Append(homeNamespace);

            // ToString formats with the current culture, so the decimal separator follows the
            // machine's settings.
            string szVectorText = vector[0].ToString() + " " + vector[1].ToString() + " " + vector[2].ToString();

            XmlNamespaceManager manager = new XmlNamespaceManager(xdoc.NameTable);
            manager.AddNamespace("home", Extractor.HomeNamespace);

            xdoc.AppendChild(root);
            XmlNode resultNode = xdoc.CreateElement(elementName, Extractor.HomeNamespace);
            XmlNode resultTextNode = xdoc.CreateTextNode(szVectorText);
            resultNode.AppendChild(resultTextNode);
            xdoc.DocumentElement.AppendChild(resultNode);

            XPathNavigator navigator = xdoc.CreateNavigator();
            return navigator.Select("//home:" + elementName, manager);
        }

        /// <summary>
        /// Composes Scale × Rotation × Translation with Multiply. Matrix products don't commute, so
        /// reordering these steps changes where the object ends up.
        /// </summary>
        private static Matrix4F BuildMatrix(Vec3F translate, Vec3F rotate, Vec3F scale)
        {
            Matrix4F AmountsMatrix = new Matrix4F();
            Matrix4F MatTranslation = new Matrix4F();
            Matrix4F MatRotation = new Matrix4F();
            Matrix4F MatScale = new Matrix4F();
            // temp is reused for the Y and Z steps, and each RotY or RotZ call overwrites it
            // before the multiply.
            Matrix4F temp = new Matrix4F();

            MatTranslation.Set(translate);
            
            // Rotation is built X, then Y, then Z through Mul. An axis whose angle is exactly zero
            // is skipped, so with all three zero MatRotation keeps its freshly constructed value.
            if (rotate.X != 0.0f)
            {
                MatRotation.RotX((double)rotate.X);
            }
            if (rotate.Y != 0.0f)
            {
                temp.RotY((double)rotate.Y);
                MatRotation.Mul(MatRotation, temp);
            }
            if (rotate.Z != 0.0f)
            {
                temp.RotZ((double)rotate.Z);
                MatRotation.Mul(MatRotation, temp);
            }

            // Diagonal scale matrix with 1 in the last slot.
            MatScale.Set(scale.X, 0.0f, 0.0f, 0.0f, 0.0f, scale.Y, 0.0f, 0.0f, 0.0f, 0.0f, scale.Z, 0.0f, 0.0f, 0.0f, 0.0f, 1.0f);

            AmountsMatrix = Matrix4F.Multiply(MatRotation, MatTranslation);
            AmountsMatrix = Matrix4F.Multiply(MatScale, AmountsMatrix);

            return AmountsMatrix;
        }

        #endregion
    }
}
