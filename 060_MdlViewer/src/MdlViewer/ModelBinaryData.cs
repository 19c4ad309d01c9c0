/*
 * Parses the binary model format (magic "HM", major version 1, minor version 2 or 3) into a
 * ModelData. One BinReader reads the header in order. For each table the header gives a count
 * followed by a stored position, and a second BinReader started at that position walks the table's
 * records while the header reader moves on. LoadElement and LoadMaterial each consume one record
 * from a shared table reader. Every read they make must therefore match the record layout, or all
 * later records shift.
 */
using System;
using System.IO;

namespace MdlViewer
{
	public class ModelBinaryData
	{
		public static ModelData Load(string filename)
		{
			byte[] data = File.ReadAllBytes(filename);
			if (data == null)
				return null;

			// Bytes 2 and 3 are the raw version numbers, compared as integers against 1 and
			// against 2 or 3, not as characters.
			if (data[0] != 'H' || data[1] != 'M' || data[2] != 1 || (data[3] != 2 && data[3] != 3))
				return null;

			ModelData mdlData = new ModelData();
			BinReader reader = new BinReader(data, 4);
			mdlData.tag = new byte[] { data[0], data[1], data[2], data[3] };
			mdlData.majorVersion = (char)data[2];
			mdlData.minorVersion = (char)data[3];
			mdlData.skeletonKey = reader.ReadUInt();
			mdlData.jointCount = reader.ReadUInt();
			uint elementCount = reader.ReadUInt();
			// Counts are checked before any array is allocated, so a corrupt header fails with
			// InvalidDataException rather than driving a huge allocation.
			CheckCount(reader, elementCount, 1);
			mdlData.elements = new ModelData.ElementData[elementCount];
			BinReader elementReader = new BinReader(data, reader.ReadOffset());
			for (int i = 0; i < mdlData.elements.Length; i++)
			{
				mdlData.elements[i] = new ModelData.ElementData();
				LoadElement(elementReader, mdlData.elements[i]);
			}

			uint materialCount = reader.ReadUInt();
			CheckCount(reader, materialCount, 1);
			mdlData.materials = new ModelData.MaterialData[materialCount];
			BinReader materialReader = new BinReader(data, reader.ReadOffset());
			for (int i = 0; i < mdlData.materials.Length; i++)
			{
				mdlData.materials[i] = new ModelData.MaterialData();
				LoadMaterial(materialReader, mdlData.materials[i]);
			}

			BinReader boundReader = new BinReader(data, reader.ReadOffset());
			mdlData.bound = new float[4];
			for (int i = 0; i < mdlData.bound.Length; i++)
			{
				mdlData.bound[i] = boundReader.ReadFloat();
			}

			uint lodNodeCount = reader.ReadUInt();
			CheckCount(reader, lodNodeCount, 1);
			mdlData.lodNodes = new ModelData.LodNodeData[lodNodeCount];
			BinReader lodNodeReader = new BinReader(data, reader.ReadOffset());

			return mdlData;
		}

		/// <summary>
		/// Rejects a negative count, or one whose minimum size (count times bytes per entry)
		/// exceeds the whole file. Both operands are long, so a uint count times a stride can't
		/// wrap. Example: 10 indices at 2 bytes need 20 bytes, so a 16-byte file throws.
		/// </summary>
		private static void CheckCount(BinReader reader, long count, long elementSize)
		{
			if (count < 0 || count * elementSize > reader.m_data.Length)
				throw new InvalidDataException("Count exceeds file size");
		}

		private static void LoadElement(BinReader reader, ModelData.ElementData element)
		{
			element.nameHash = reader.ReadUInt();
			element.primitiveType = reader.ReadUInt();
			int indexCount = reader.ReadInt();
			CheckCount(reader, indexCount, 2);
			element.indices = new ushort[indexCount];
			// Indices are 16-bit and live at the stored position; the element record itself holds
			// only the count and that position.
			BinReader indexReader = new BinReader(reader.m_data, reader.ReadOffset());
			for (int i = 0; i < element.indices.Length; i++)
			{
				element.indices[i] = indexReader.ReadUShort();
			}

			element.numVertices = reader.ReadUInt();
			element.vertexStride = reader.ReadUInt();
			CheckCount(reader, element.numVertices, Math.Max(element.vertexStride, 1u));

			BinReader vertexData = new BinReader(reader.m_data, reader.ReadOffset());
			int vertexStreamCount = reader.ReadInt();
			// Each stream descriptor is 8 bytes: a 4-byte name hash and the four single-byte
			// fields read by LoadVertexStream.
			CheckCount(reader, vertexStreamCount, 8);
			BinReader vertexStreamReader = new BinReader(reader.m_data, reader.ReadOffset());
			element.vertexStreams = new ModelData.VertexStreamData[vertexStreamCount];
			// Floats produced per component, indexed by stream type. Type 6 (packed X11Y11Z10)
			// expands each component into 3 floats, type 0 gives none, and the others give one. A
			// type above 7 throws IndexOutOfRangeException here.
			uint[] streamMultiplier = { 0, 1, 1, 1, 1, 1, 3, 1 };
			for (int i = 0; i < element.vertexStreams.Length; i++)
			{
				element.vertexStreams[i] = new ModelData.VertexStreamData();
				LoadVertexStream(vertexStreamReader, element.vertexStreams[i]);
				element.vertexStreams[i].data = new float[element.numVertices * element.vertexStreams[i].size * streamMultiplier[element.vertexStreams[i].type]];
				// Each stream gets a fresh reader at the vertex data start because LoadVertexData
				// moves the reader's offset. Sharing one reader would start the next stream after
				// the previous stream's last vertex.
				LoadVertexData(new BinReader(vertexData.m_data, vertexData.m_offset), element.vertexStreams[i], element.numVertices, element.vertexStride);
			}

			BinReader blendTargetReader = new BinReader(reader.m_data, reader.ReadOffset());
			uint blendTargetCount = blendTargetReader.ReadOffset();
			uint blendTargetNameHash = blendTargetReader.ReadUInt();

			element.materialHash = blendTargetReader.ReadUInt();
			// From here the element record holds a pass count, two positions, flags, another
			// position, the end LOD node index, a cloth size, a cloth position, a cloth handle and
			// a last position. Each is read in order so the table reader ends on the next element.
			int passCount = reader.ReadInt();

			BinReader lodNodeReader = new BinReader(reader.m_data, reader.ReadOffset());
			BinReader renderPassReader = new BinReader(reader.m_data, reader.ReadOffset());
			element.flags = reader.ReadUInt();

			BinReader blendShapeReader = new BinReader(reader.m_data, reader.ReadOffset());
			element.endLodNodeIndex = reader.ReadShort();
			ushort clothSize = reader.ReadUShort();
			BinReader clothReader = new BinReader(reader.m_data, reader.ReadOffset());
			uint clothHandle = reader.ReadUInt();
			BinReader asserionReader = new BinReader(reader.m_data, reader.ReadOffset());
		}

		private static void LoadMaterial(BinReader reader, ModelData.MaterialData material)
		{
			BinReader filenameReader = new BinReader(reader.m_data, reader.ReadOffset());
			material.filename = filenameReader.ReadString();
			material.materialHash = reader.ReadUInt();
			material.materialInstanceHash = reader.ReadUInt();

			int constantCount = reader.ReadInt();
			// 20 bytes per constant: a 4-byte hash plus four 4-byte floats, which sit in two
			// separate tables.
			CheckCount(reader, constantCount, 20);
			BinReader constantHashReader = new BinReader(reader.m_data, reader.ReadOffset());
			BinReader constantDataReader = new BinReader(reader.m_data, reader.ReadOffset());
			material.constantHashes = new uint[constantCount];
			material.constantData = new float[constantCount * 4];
			for (int i = 0; i < constantCount; i++)
			{
				material.constantHashes[i] = constantHashReader.ReadUInt();
			}
			for (int i = 0; i < constantCount * 4; i++)
			{
				material.constantData[i] = constantDataReader.ReadFloat();
			}

			int texCount = reader.ReadInt();
			CheckCount(reader, texCount, 4);
			BinReader texHashReader = new BinReader(reader.m_data, reader.ReadOffset());
			// Texture hashes and texture records are separate tables; texDataReader walks the
			// records one after another through LoadTexture.
			BinReader texDataReader = new BinReader(reader.m_data, reader.ReadOffset());
			material.textureHashes = new uint[texCount];
			material.textures = new ModelData.TextureData[texCount];
			for (int i = 0; i < texCount; i++)
			{
				material.textureHashes[i] = texHashReader.ReadUInt();
			}
			for (int i = 0; i < texCount; i++)
			{
				material.textures[i] = new ModelData.TextureData();
				LoadTexture(texDataReader, material.textures[i]);
			}

			material.renderStateBits = reader.ReadUInt();
			material.sourceBlendFunc = reader.ReadUShort();
			material.destBlendFunc = reader.ReadUShort();
			material.alphaTestFunc = reader.ReadUInt();
			material.alphaTestRef = reader.ReadFloat();
			BinReader materialAttributeReader = new BinReader(reader.m_data, reader.ReadOffset());
			// These four values are read to consume the rest of the material record, so the next
			// LoadMaterial call starts at its own record.
			UInt32 unknown1 = reader.ReadUInt();
			UInt32 unknown2 = reader.ReadUInt();
			UInt32 unknown3 = reader.ReadUInt();
			UInt32 unknown4 = reader.ReadUInt();
		}

		private static void LoadTexture(BinReader reader, ModelData.TextureData texture)
		{
			BinReader filenameReader = new BinReader(reader.m_data, reader.ReadOffset());
			texture.filename = filenameReader.ReadString();
			texture.wrapBits = reader.ReadUInt();
			texture.borderColour = reader.ReadUInt();
			texture.lodMin = reader.ReadFloat();
			texture.lodMax = reader.ReadFloat();
			texture.lodBias = reader.ReadFloat();
		}

		/// <summary>
		/// offset is the byte position of this stream inside one vertex, type selects a StreamTypes
		/// decode, size is the component count, and any non-zero last byte means normalized.
		/// </summary>
		private static void LoadVertexStream(BinReader reader, ModelData.VertexStreamData vertexStreamData)
		{
			vertexStreamData.nameHash = reader.ReadUInt();
			vertexStreamData.offset = reader.ReadUChar();
			vertexStreamData.type = reader.ReadUChar();
			vertexStreamData.size = reader.ReadUChar();
			vertexStreamData.normalized = reader.ReadUChar() == 0 ? false : true;
		}

		private static void LoadVertexData(BinReader reader, ModelData.VertexStreamData vertexStreamData, uint numVertices, uint vertexStride)
		{
			// Base of the interleaved vertex buffer. Vertex v's data for this stream starts at
			// base + v * stride + stream offset, so stride 32 and offset 12 put vertex 2 at base +
			// 76.
			uint offset = reader.m_offset;

			int dataIndex = 0;
			for (int vertex = 0; vertex < numVertices; vertex++)
			{
				reader.m_offset = offset + (uint)vertex * vertexStride + vertexStreamData.offset;
				for (int element = 0; element < vertexStreamData.size; element++)
				{
					// Normalized types scale signed shorts by 1/32767 and unsigned bytes by 1/255;
					// the plain types copy the integer value as a float.
					switch ((ModelData.StreamTypes)vertexStreamData.type)
					{
						case ModelData.StreamTypes.kSignedShortNormalized:
							vertexStreamData.data[dataIndex++] = reader.ReadShort() / 32767.0f;
							break;
						case ModelData.StreamTypes.kFloat:
							vertexStreamData.data[dataIndex++] = reader.ReadFloat();
							break;
						case ModelData.StreamTypes.kUnsignedByteNormalized:
							vertexStreamData.data[dataIndex++] = reader.ReadUChar() / 255.0f;
							break;
						case ModelData.StreamTypes.kSignedShort:
							vertexStreamData.data[dataIndex++] = reader.ReadShort();
							break;
						case ModelData.StreamTypes.kX11Y11Z10Normalized:
							// Shifting left and then arithmetically right sign-extends a bit
							// field. x is bits 0-10, y bits 11-21 and z bits 22-31, scaled by
							// their largest positive values 1023, 1023 and 511. E.g. low 11 bits
							// all set give x = -1, stored as -1/1023.
							int packed = reader.ReadInt();
							float x = (packed << 21) >> 21;
							float y = (packed << 10) >> 21;
							float z = (packed >> 22);
							vertexStreamData.data[dataIndex++] = x / 1023.0f;
							vertexStreamData.data[dataIndex++] = y / 1023.0f;
							vertexStreamData.data[dataIndex++] = z / 511.0f;
							break;
						case ModelData.StreamTypes.kUnsignedByte:
							vertexStreamData.data[dataIndex++] = reader.ReadUChar();
							break;
					}
				}
			}
		}
	}
}
