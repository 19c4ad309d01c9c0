/*
 * Supplies XSLT extension functions that reduce a translate/rotate/scale triple to one component
 * of the combined transform. Each triple arrives as space-separated number strings. Each public
 * Get method parses the strings with Conversions and builds the matrix with BuildMatrix. If the
 * static Extractor.Rotate flag is set, it also multiplies in a 90-degree turn about X. It then
 * reads back the component it is named for and wraps it with CreateReturnNodeVector as a one-node
 * XPath result. Extractor registers an instance under the name HomeExtensions so its stylesheet
 * can call these methods, and the class keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using Pridaren.VectorMath;
using ExtractSceneExtras.Extensions;

namespace ExtractSceneExtras.Extensions
{
    public class Screen
    {
        static int[] GetOrder(string type, int[] indices, int stride, float[] map)
        {
            if (type == "POLYGONS")
            {
                if (map.Length != 8 || indices.Length / stride != 4)
                {
                    throw new SystemException("Screen: map1 has incorrect size - expecting 4 coords. Make sure screen texture is only applied to a plane.");
                }
            }
            else if (type == "TRIANGLES")
            {
                if (map.Length != 16 || indices.Length / stride != 6)
                {
                    throw new SystemException("Screen: map1 has incorrect size - expecting 4 coords. Make sure screen texture is only applied to a plane.");
                }
            }

            int[] xExtremeIndices = new int[2];
            int xExtremeIndicesFound = 0;

            int[] yExtremeIndices = new int[2];
            int yExtremeIndicesFound = 0;

            System.Collections.Generic.List<int> foundMap = new System.Collections.Generic.List<int>();

            for (int i = 2; i < indices.Length; i += stride)
            {
                int searchIndex = indices[i];
                if (!foundMap.Contains(searchIndex))
                {
                    foundMap.Add(searchIndex);
                    int curIndex = searchIndex;

                    bool foundX = false;
                    bool foundY = false;

                    do
                    {
                        if (map[searchIndex * 2] < map[curIndex * 2] && !foundX && xExtremeIndicesFound < 2)
                        {
                            xExtremeIndices[xExtremeIndicesFound++] = searchIndex;
                            foundX = true;
                        }
                        if (map[searchIndex * 2 + 1] < map[curIndex * 2 + 1] && !foundY && yExtremeIndicesFound < 2)
                        {
                            yExtremeIndices[yExtremeIndicesFound++] = searchIndex;
                            foundY = true;
                        }

                        curIndex = (curIndex + 1) % (map.Length / 2);
                    }
                    while (curIndex != searchIndex);
                }
            }

            int[] order = new int[4];
            System.Collections.Generic.ICollection<int> icollectionX = xExtremeIndices;
            System.Collections.Generic.ICollection<int> icollectionY = yExtremeIndices;

            for (int i = 2; i < indices.Length; i += stride)
            {
                int verticeIndex = indices[i];
                int nextVerticeIndex = indices[i - 2];

                if (icollectionX.Contains(verticeIndex))
                {
                    if (icollectionY.Contains(verticeIndex))
                    {
                        order[0] = nextVerticeIndex;
                    }
                    else
                    {
                        order[2] = nextVerticeIndex;
                    }
                }
                else
                {
                    if (icollectionY.Contains(verticeIndex))
                    {
                        order[1] = nextVerticeIndex;
                    }
                    else
                    {
                        order[3] = nextVerticeIndex;
                    }
                }
            }

            return order;
        }

        /// <summary>
        /// Empty strings fall back to zero translation, zero rotation and unit scale. A non-empty
        /// string must parse to values Vec3F accepts. The result is read from M[12], M[13] and
        /// M[14] of the final matrix, so it reflects the Rotate adjustment and not only the input
        /// translation.
        /// </summary>
        public static XPathNodeIterator GetTranslation(string szTranslate, string szRotate, string szScale)
        {
            Vec3F translate = new Vec3F( 0.0f, 0.0f, 0.0f );
            if( szTranslate != "" )
            {
                translate = new Vec3F( ExtractSceneExtras.Extensions.Conversions.StringToFloatArray(szTranslate) );
            }

            Vec3F rotate = new Vec3F( 0.0f, 0.0f, 0.0f );
            if( szRotate != "" )
            {
                rotate = new Vec3F( ExtractSceneExtras.Extensions.Conversions.StringToFloatArray(szRotate) );
            }

            Vec3F scale = new Vec3F( 1.0f, 1.0f, 1.0f );
            if( szScale != "" )
            {
                scale = new Vec3F( ExtractSceneExtras.Extensions.Conversions.StringToFloatArray(szScale) );
            }

            Matrix4F matrix = BuildMatrix( translate, rotate, scale );
            // Extractor.Rotate is static and is set when the export's upaxis is "z". All three Get
            // methods apply the same turn after BuildMatrix, so their translate, rotate and scale
            // outputs all describe one matrix.
            if( Extractor.Rotate )
            {
                Matrix4F matrixUp = new Matrix4F( new AngleAxisF( (float)System.Math.PI / 2.0f, new Vec3F(1.0f, 0.0f, 0.0f) ) );
                matrix = Matrix4F.Multiply(matrix, matrixUp);
            }
            
            translate.Set( matrix.M[12], matrix.M[13], matrix.M[14] );

            return CreateReturnNodeVector( "translate", translate );
        }

        /// <summary>
        /// GetEulerAngles writes the three angles from the combined matrix straight into rotate's
        /// fields, replacing the parsed input. When Rotate is on, those angles include the extra
        /// quarter turn about X.
        /// </summary>
        public static XPathNodeIterator GetRotation(string szTranslate, string szRotate, string szScale)
        {
            Vec3F translate = new Vec3F( 0.0f, 0.0f, 0.0f );
            if( szTranslate != "" )
            {
                translate = new Vec3F( ExtractSceneExtras.Extensions.Conversions.StringToFloatArray(szTranslate) );
            }

            Vec3F rotate = new Vec3F( 0.0f, 0.0f, 0.0f );
            if( szRotate != "" )
            {
                rotate = new Vec3F( ExtractSceneExtras.Extensions.Conversions.StringToFloatArray(szRotate) );
            }

            Vec3F scale = new Vec3F( 1.0f, 1.0f, 1.0f );
            if( szScale != "" )
            {
                scale = new Vec3F( ExtractSceneExtras.Extensions.Conversions.StringToFloatArray(szScale) );
            }

            Matrix4F matrix = BuildMatrix( translate, rotate, scale );
            if( Extractor.Rotate )
            {
                Matrix4F matrixUp = new Matrix4F( new AngleAxisF( (float)System.Math.PI / 2.0f, new Vec3F(1.0f, 0.0f, 0.0f) ) );
                matrix = Matrix4F.Multiply(matrix, matrixUp);
            }

            matrix.GetEulerAngles( out rotate.X, out rotate.Y, out rotate.Z );
            
            return CreateReturnNodeVector( "rotate", rotate );
        }

        /// <summary>
        /// Scale is recovered from the combined matrix rather than echoed from szScale, so it
        /// passes through the same Rotate adjustment as the other two outputs.
        /// </summary>
        public static XPathNodeIterator GetScale(string szTranslate, string szRotate, string szScale)
        {
            Vec3F translate = new Vec3F( 0.0f, 0.0f, 0.0f );
            if( szTranslate != "" )
            {
                translate = new Vec3F( ExtractSceneExtras.Extensions.Conversions.StringToFloatArray(szTranslate) );
            }

            Vec3F rotate = new Vec3F( 0.0f, 0.0f, 0.0f );
            if( szRotate != "" )
            {
                rotate = new Vec3F( ExtractSceneExtras.Extensions.Conversions.StringToFloatArray(szRotate) );
            }

            Vec3F scale = new Vec3F( 1.0f, 1.0f, 1.0f );
            if( szScale != "" )
            {
                scale = new Vec3F( ExtractSceneExtras.Extensions.Conversions.StringToFloatArray(szScale) );
            }

            Matrix4F matrix = BuildMatrix( translate, rotate, scale );
            if( Extractor.Rotate )
            {
                Matrix4F matrixUp = new Matrix4F( new AngleAxisF( (float)System.Math.PI / 2.0f, new Vec3F(1.0f, 0.0f, 0.0f) ) );
                matrix = Matrix4F.Multiply(matrix, matrixUp);
            }

            scale = matrix.GetScale();
            
            return CreateReturnNodeVector( "scale", scale );
        }

        /// <summary>
        /// Builds a small document, root &gt; elementName, whose element is in HomeNamespace and
        /// holds the text "x y z". It then selects that element through the home prefix and returns
        /// it as an XPathNodeIterator, the node-set form an XSLT extension function can hand back.
        /// Example: vector (1, 2.5, 0) gives the text "1 2.5 0", with each number formatted by
        /// ToString in the current culture.
        /// </summary>
        private static XPathNodeIterator CreateReturnNodeVector( string elementName, Vec3F vector )
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

            System.Xml.XmlElement root = doc.CreateElement("root");
            // The xmlns:home declaration only affects the serialized root. The XPath query below
            // needs its own XmlNamespaceManager to resolve the home prefix.
            System.Xml.XmlAttribute xAttribute = doc.CreateAttribute("xmlns:home");
            xAttribute.Value = ExtractSceneExtras.Extractor.HomeNamespace;
            root.Attributes.Append( xAttribute );
            string szVector = vector[0].ToString() + " " + vector[1].ToString() + " " + vector[2].ToString();

            System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("home", ExtractSceneExtras.Extractor.HomeNamespace);

            doc.AppendChild(root);
            System.Xml.XmlNode resultElement = doc.CreateElement(elementName, ExtractSceneExtras.Extractor.HomeNamespace);
            System.Xml.XmlText resultText = doc.CreateTextNode(szVector);
            resultElement.AppendChild(resultText);
            doc.DocumentElement.AppendChild(resultElement);

            System.Xml.XPath.XPathNavigator nav = doc.CreateNavigator();
            // The query matches because the element was created in HomeNamespace and the prefix
            // maps to that same URI. If either side changes, the iterator comes back empty.
            System.Xml.XPath.XPathNodeIterator nodeItr = nav.Select("//home:" + elementName, nsmgr);

            return nodeItr;
        }

        /// <summary>
        /// Builds rot by applying X, then Y, then Z, skipping any axis whose angle is exactly zero.
        /// The result is scale × (rot × trans). The caller's order of translate, rotate and scale
        /// arguments must match this signature.
        /// </summary>
        public static Matrix4F BuildMatrix(Vec3F translate, Vec3F rotate, Vec3F scale)
        {
            Matrix4F orientation = new Matrix4F();
            Matrix4F trans = new Matrix4F();
            Matrix4F rot = new Matrix4F();
            Matrix4F _scale = new Matrix4F();
            Matrix4F temp = new Matrix4F();

            trans.Set(translate);

            if (rotate.X != 0)
            {
                rot.RotX(rotate.X);
            }
            if (rotate.Y != 0)
            {
                temp.RotY(rotate.Y);
                // Mul(rot, temp) accumulates into rot, so each later axis is multiplied on the
                // right of the earlier ones.
                rot.Mul(rot, temp);
            }
            if (rotate.Z != 0)
            {
                temp.RotZ(rotate.Z);
                rot.Mul(rot, temp);
            }

            // A diagonal scale matrix, given row by row. Example: scale (2, 3, 4) gives the
            // diagonal 2, 3, 4, 1 with zeros elsewhere.
            _scale.Set(scale.X, 0, 0, 0, 0, scale.Y, 0, 0, 0, 0, scale.Z, 0, 0, 0, 0, 1);

            // The operand order fixes how scale, rotation and translation combine. Swapping any
            // operands changes every value the Get methods return.
            orientation = Matrix4F.Multiply(rot, trans);
            return Matrix4F.Multiply(_scale, orientation);
        }
    }
}
