/*
 * Reads the XML form of an MDL model into a ModelData tree. Load reads count attributes on the
 * root element to allocate the element, material and LOD node arrays. It then walks the child
 * nodes and passes each element or material start tag to LoadElement or LoadMaterial, which hand
 * vertex fields and textures on to LoadVertexStream and LoadTexture. Each loader fills the next
 * preallocated object in order, so a parent's count attributes must cover all its children. Each
 * of the three child-reading loops treats the first end tag it meets as the close of its own
 * element and returns there.
 */
using System;
using System.IO;
using System.Xml;

namespace MdlViewer
{
    static class ModelXmlData
    {
        /// <summary>
        /// Parse a string in hex
        /// </summary>
        public static uint ParseHash(string hash)
        {
            // AllowHexSpecifier accepts bare hex digits only. "1A" gives 26, a "0x" prefix throws
            // FormatException, and a value above FFFFFFFF throws OverflowException.
            return uint.Parse(hash, System.Globalization.NumberStyles.AllowHexSpecifier);
        }

        /// <summary>
        /// Load MDL from file.
        /// </summary>
        /// <param name="filename">MDL file to load</param>
        public static ModelData Load(string filename)
        {
            StreamReader sr = new StreamReader(filename);
            XmlReader reader = XmlReader.Create(sr);
            // MoveToContent skips the declaration and whitespace, so the attribute loop below
            // reads the root element's attributes.
            reader.MoveToContent();

            ModelData model = new ModelData();
            // bound is allocated up front because the bound child is parsed into an existing
            // four-float array.
            model.bound = new float[4];

            // MDL element
            if (reader.HasAttributes)
            {
                while (reader.MoveToNextAttribute())
                {
                    // versionMajor and versionMinor must each be exactly one character, or
                    // Char.Parse throws.
                    if (reader.Name == "versionMajor") { model.majorVersion = Char.Parse(reader.Value); }
                    else if (reader.Name == "versionMinor") { model.minorVersion = Char.Parse(reader.Value); }
                    else if (reader.Name == "numElements")
                    {
                        // Each element gets its own four-float bound here, because LoadElement
                        // parses into that array without allocating one.
                        model.elements = new ModelData.ElementData[int.Parse(reader.Value)];
                        for (int i=0; i<model.elements.Length; ++i)
                        {
                            model.elements[i] = new ModelData.ElementData();
                            model.elements[i].bound = new float[4];
                        }
                    }
                    else if (reader.Name == "numMaterials")
                    {
                        model.materials = new ModelData.MaterialData[int.Parse(reader.Value)];
                        for (int i=0; i<model.materials.Length; ++i)
                        {
                            model.materials[i] = new ModelData.MaterialData();
                        }
                    }
                    else if (reader.Name == "numLodNodes")
                    {
                        // LOD nodes are allocated with bounds, but their subtree is skipped below,
                        // so they keep default values.
                        model.lodNodes = new ModelData.LodNodeData[int.Parse(reader.Value)];
                        for (int i = 0; i < model.lodNodes.Length; ++i)
                        {
                            model.lodNodes[i] = new ModelData.LodNodeData();
                            model.lodNodes[i].bound = new float[4];
                        }
                    }
                }
            }

            // Check for supported version
            if (model.majorVersion != '1' && model.minorVersion != '3')
                return null;

            // Get mesh and material data
            int elementIndex = 0, materialIndex = 0;
            // readFix records that Skip has already moved the reader onto the next node. Without
            // it, the loop's Read would step over that node, which may be a sibling element or the
            // closing tag.
            bool readFix = false;
            while (readFix || reader.Read())
            {
                readFix = false;

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element: 
                        // elementIndex and materialIndex advance once per child, so more children
                        // than the declared count throw IndexOutOfRangeException.
                        if (reader.Name == "element") { LoadElement(reader, model.elements[elementIndex++]); }
                        else if (reader.Name == "material") { LoadMaterial(reader, model.materials[materialIndex++]); }
                        else if (reader.Name == "bound") { LoadUtils.Parse(reader.ReadString(), model.bound); }
                        else if (reader.Name == "lodNodes") {reader.Skip(); readFix = true;} // Lod nodes unused
                    break;

                    // The first end tag reached at this level ends loading and returns the model.
                    case XmlNodeType.EndElement:
                        // End of mdl
                        return model;
                }
            }

            // Reached only if the input runs out before this loop sees an end tag.
            return model;
        }

        /// <summary>
        /// Load element from xml
        /// </summary>
        private static void LoadElement(XmlReader reader, ModelData.ElementData element)
        {
            // Element attributes
            if (reader.HasAttributes)
            {
                // numIndices sizes the array that the indices child is parsed into, so this
                // attribute must be read before that child.
                while (reader.MoveToNextAttribute())
                {
                    if (reader.Name == "nameHash") { element.nameHash = ParseHash(reader.Value); }
                    else if (reader.Name == "materialHash") { element.materialHash = ParseHash(reader.Value); }
                    else if (reader.Name == "primitiveType") { element.primitiveType = uint.Parse(reader.Value); }
                    else if (reader.Name == "numIndices") { element.indices = new ushort[uint.Parse(reader.Value)]; }
                    else if (reader.Name == "numVertices") { element.numVertices = uint.Parse(reader.Value); }
                    else if (reader.Name == "vertexStride") { element.vertexStride = uint.Parse(reader.Value); }
                    else if (reader.Name == "numVertexFields")
                    {
                        element.vertexStreams = new ModelData.VertexStreamData[uint.Parse(reader.Value)];
                        for (int i=0; i<element.vertexStreams.Length; ++i)
                        {
                            element.vertexStreams[i] = new ModelData.VertexStreamData();
                        }
                    }
                    else if (reader.Name == "numBlendTargets")
                    {
                        element.blendTargets = new ModelData.BlendTargetData[uint.Parse(reader.Value)];
                        for (int i=0; i<element.blendTargets.Length; ++i)
                        {
                            element.blendTargets[i] = new ModelData.BlendTargetData();
                        }
                    }
                    else if(reader.Name == "flags") { element.flags = uint.Parse(reader.Value); }
                    else if (reader.Name == "endLodNodeIndex") { element.endLodNodeIndex = short.Parse(reader.Value); }
                }
            }

            // Read sub elements
            int vertStreamIndex = 0;
            bool readFix = false;
            // Uses the same readFix handling as Load: after Skip, Read is not called again.
            while (readFix || reader.Read())
            {
                readFix = false;

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if(reader.Name == "indices")
                        {
                            LoadUtils.Parse(reader.ReadString(), element.indices);
                        }
                        else if (reader.Name == "vertexField")
                        {
                            // Each vertexField is given numVertices from this element's attribute.
                            // The stream index advances in document order, so fields beyond
                            // numVertexFields throw IndexOutOfRangeException.
                            LoadVertexStream(reader, element.numVertices, element.vertexStreams[vertStreamIndex++]);
                        }
                        else if (reader.Name == "blendTarget") { reader.Skip(); readFix = true; } // Unused
                        else if (reader.Name == "blendShape") { reader.Skip(); readFix = true; } // Unused
                        else if (reader.Name == "bound") { LoadUtils.Parse(reader.ReadString(), element.bound); }
                        else if (reader.Name == "clothData") { reader.Skip(); readFix = true; } // Unused
                        break;

                    // The first end tag reached here is taken as the close of this element.
                    case XmlNodeType.EndElement:
                        return;
                }
            }
        }

        /// <summary>
        /// Load vertex stream from xml
        /// </summary>
        private static void LoadVertexStream(XmlReader reader, uint numVertices, ModelData.VertexStreamData vertexStream)
        {
            // Vertex stream attributes
            if (reader.HasAttributes)
            {
                while (reader.MoveToNextAttribute())
                {
                    if (reader.Name == "nameHash") { vertexStream.nameHash = ParseHash(reader.Value); }
                    else if (reader.Name == "offset") { vertexStream.offset = uint.Parse(reader.Value); }
                    else if (reader.Name == "type") { vertexStream.type = uint.Parse(reader.Value); }
                    else if (reader.Name == "typeDesc") { } // Ignore typedesc
                    else if (reader.Name == "size") { vertexStream.size = uint.Parse(reader.Value); }
                    else if (reader.Name == "normalized") { vertexStream.normalized = uint.Parse(reader.Value) != 0; }
                }
            }

            // Allocate vertex stream data
            int[] typeSize = {0, 1, 1, 1, 1, 1, 3, 1};
            // Length is vertices × typeSize[type] × size. For example, 100 vertices of type 6 with
            // size 2 give 100 × 3 × 2 = 600 floats. A type above 7 throws
            // IndexOutOfRangeException.
            vertexStream.data = new float[numVertices * typeSize[vertexStream.type] * vertexStream.size];

            // Load element
            LoadUtils.Parse(reader.ReadString(), vertexStream.data);
        }

        /// <summary>
        /// Load material from xml
        /// </summary>
        private static void LoadMaterial(XmlReader reader, ModelData.MaterialData material)
        {
            // Material attributes
            if(reader.HasAttributes)
            {
                // alphaTestRef is parsed with the invariant culture, so a "." decimal separator
                // works under any locale. The blend codes must fit in a ushort or ushort.Parse
                // throws.
                while(reader.MoveToNextAttribute())
                {
                    // numConstants allocates four floats per constant, the stride that
                    // Material.GetConstant reads. numTextures allocates the parallel hash and
                    // texture arrays that Material's constructor walks by the same index.
                    if (reader.Name == "name") { material.filename = reader.Value; }
                    else if (reader.Name == "materialHash") { material.materialHash = ParseHash(reader.Value); }
                    else if (reader.Name == "instanceHash") { material.materialInstanceHash = ParseHash(reader.Value); }
                    else if (reader.Name == "numConstants") { uint constants = uint.Parse(reader.Value); material.constantHashes = new uint[constants]; material.constantData = new float[constants*4]; }
                    else if (reader.Name == "numTextures") { uint textures = uint.Parse(reader.Value); material.textureHashes = new uint[textures]; material.textures = new ModelData.TextureData[textures];
                        for (int i=0; i<material.textures.Length; ++i)
                        {
                            material.textures[i] = new ModelData.TextureData();
                        }
                    }
                    else if (reader.Name == "renderStateBits") { material.renderStateBits = uint.Parse(reader.Value); }
                    else if (reader.Name == "sourceBlendFunc") { material.sourceBlendFunc = ushort.Parse(reader.Value); }
                    else if (reader.Name == "destBlendFunc") { material.destBlendFunc = ushort.Parse(reader.Value); }
                    else if (reader.Name == "alphaTestFunc") { material.alphaTestFunc = uint.Parse(reader.Value); }
                    else if (reader.Name == "alphaTestRef") { material.alphaTestRef = float.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture); }
                }
            }

            // Get material data
            int textureIndex = 0;
            bool readFix = false;
            // Uses the same readFix handling as Load, so a skipped empty or unused child does not
            // swallow the next node.
            while (readFix || reader.Read())
            {
                readFix = false;

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if(reader.Name == "constantNameHashes")
                        {
                            // constantHashes is null if numConstants never appeared, so that
                            // attribute must come first. With zero constants, the empty child is
                            // skipped rather than parsed; the same rule holds for constantData and
                            // textureNameHashes.
                            if (material.constantHashes.Length > 0)
                                LoadUtils.ParseHex(reader.ReadString(), material.constantHashes);
                            else { reader.Skip(); readFix = true; } // Empty element
                        }
                        else if (reader.Name == "constantData")
                        {
                            if (material.constantData.Length > 0)
                                LoadUtils.Parse(reader.ReadString(), material.constantData);
                            else { reader.Skip(); readFix = true; } // Empty element
                        }
                        else if (reader.Name == "textureNameHashes")
                        {
                            if (material.textureHashes.Length > 0)
                                LoadUtils.ParseHex(reader.ReadString(), material.textureHashes);
                            else { reader.Skip(); readFix = true; } // Empty element
                        }
                        else if (reader.Name == "texture")
                        {
                            // texture children fill textures in document order, matching the
                            // positions of textureHashes.
                            LoadTexture(reader, material.textures[textureIndex++]);
                        }
                        else if (reader.Name == "attributes") { reader.Skip(); readFix = true; }; // Unused
                        break;

                    case XmlNodeType.EndElement:
                        // The first end tag reached here is taken as the close of this material.
                        return;
                }
            }
        }

        /// <summary>
        /// Load material's texture from xml
        /// </summary>
        private static void LoadTexture(XmlReader reader, ModelData.TextureData texture)
        {
            // Texture attributes
            if(reader.HasAttributes)
            {
                // Only attributes are read. The reader is left on an attribute, and the caller's
                // next Read moves on from there.
                while(reader.MoveToNextAttribute())
                {
                    if (reader.Name == "filename") { texture.filename = reader.Value; }
                    else if (reader.Name == "wrapBits") { texture.wrapBits = uint.Parse(reader.Value); }
                    else if (reader.Name == "borderColour") { texture.borderColour = ParseHash(reader.Value); }
                    else if (reader.Name == "lodMin") { texture.lodMin = float.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture); }
                    else if (reader.Name == "lodMax") { texture.lodMax = float.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture); }
                    else if (reader.Name == "lodBias") { texture.lodBias = float.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture); }
                }
            }
        }

        /// <summary>
        /// Await parsing from actual MDL file
        /// </summary>
        private static ModelData LoadModelDataMDL(string filename)
        {
            return null;
        }
    }
}
