/*
 * Parses the "HEM" model format into a ModelData. A 20-byte header is followed by fixed-size mesh
 * records, then an index buffer and a vertex buffer, each starting on a 128-byte boundary, with
 * three readers walking these regions in step. Each mesh record lists three sub-meshes, but only
 * the first is loaded: the others' indices and vertices are skipped. Every mesh's indices are
 * rebased to its own vertices. Materials get fixed texture slots and filenames built from the
 * model's name and the record's texture hashes.
 */
using System;

namespace MdlViewer
{
	class ModelHemData
	{
		public struct HemMesh
		{
			public ushort numIndices;
			public ushort numVertices;
			public byte primType;
		};

		public static ModelData Load(string filename)
		{
			byte[] data = System.IO.File.ReadAllBytes(filename);
			if (data == null)
				return null;

			if (data[0] != 'H' || data[1] != 'E' || data[2] != 'M' || data[3] != 0)
				return null;

			string modelFileName = System.IO.Path.GetFileName(filename);
			// Directory plus the file name up to its first dot, e.g. "dir/car.lod.hem" gives
			// "dir/car". It is used to build texture filenames.
			string modelBaseName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filename), modelFileName.IndexOf('.') >= 0 ? modelFileName.Substring(0, modelFileName.IndexOf('.')) : modelFileName);

			ModelData mdlData = new ModelData();

			BinReader reader = new BinReader(data, 4);

			uint unknown1 = reader.ReadUInt();
			uint numMeshes = reader.ReadUInt();
			uint numUnknown1 = reader.ReadUInt();
			uint numUnknown2 = reader.ReadUInt();
			// Mesh records are 48 bytes each. The product is taken in long so a huge count can't
			// wrap before the size check.
			if ((long)numMeshes * 48 > data.Length)
				throw new System.IO.InvalidDataException("Count exceeds file size");
			
			// Running total of vertices across all sub-meshes already passed. It is subtracted
			// from indices so each element's indices count from its own first vertex.
			ushort unknown2 = 0;
			// Index data starts at the first 128-byte boundary after the mesh records, and vertex
			// data at the boundary after numUnknown1 2-byte entries. E.g. 3 meshes end at 20 + 144
			// = 164, so indices start at 256.
			BinReader hemMeshReader = new BinReader(data, LoadUtils.Align(reader.m_offset + numMeshes * 48, 128));
			BinReader vertexReader = new BinReader(data, LoadUtils.Align(hemMeshReader.m_offset + numUnknown1*2, 128));

			mdlData.elements = new ModelData.ElementData[numMeshes];
			mdlData.materials = new ModelData.MaterialData[numMeshes];
			for (int i = 0; i < numMeshes; i++)
			{
				byte unknown3 = reader.ReadUChar();
				byte renderState = reader.ReadUChar();
				ushort sourceBlendFunc = reader.ReadUShort();
				ushort destBlendFunc = reader.ReadUShort();
				ushort alphaTestFunc = reader.ReadUShort();
				float alphaTestRef = reader.ReadFloat();
				uint materialHash = reader.ReadUInt();

				uint[] textureHashes = new uint[3];
				HemMesh[] hemMesh = new HemMesh[3];

				for (int j = 0; j < 3; j++)
				{
					textureHashes[j] = reader.ReadUInt();
				}
				for (int j = 0; j < 3; j++)
				{
					hemMesh[j].numIndices = reader.ReadUShort();
					hemMesh[j].numVertices = reader.ReadUShort();
					hemMesh[j].primType = reader.ReadUChar();
					// This value is read only to move past it.
					reader.ReadChar();
				}
				ushort unknown5 = reader.ReadUShort();

				mdlData.materials[i] = new ModelData.MaterialData();
				mdlData.materials[i].materialInstanceHash = materialHash;
				mdlData.materials[i].textureHashes = new uint[3];
				// The slots are always colour, normal and specular; the hashes read from the
				// record only name the .het files.
				mdlData.materials[i].textureHashes[0] = ModelData.kColourMapHash;		// Colour
				mdlData.materials[i].textureHashes[1] = ModelData.kNormalMapHash;		// Normal
				mdlData.materials[i].textureHashes[2] = ModelData.kSpecularMapHash;		// Specular
				mdlData.materials[i].textures = new ModelData.TextureData[3];
				mdlData.materials[i].textures[0] = new ModelData.TextureData();
				// E.g. base "dir/car" and hash 1234 give "dir/car_1234.het"; the hash is written
				// in decimal.
				mdlData.materials[i].textures[0].filename = modelBaseName + "_" + textureHashes[0].ToString() + ".het";
				mdlData.materials[i].textures[1] = new ModelData.TextureData();
				mdlData.materials[i].textures[1].filename = modelBaseName + "_" + textureHashes[1].ToString() + ".het";
				mdlData.materials[i].textures[2] = new ModelData.TextureData();
				mdlData.materials[i].textures[2].filename = modelBaseName + "_" + textureHashes[2].ToString() + ".het";
				// Remaps the file's bits to renderStateBits: file bit 0 becomes alpha test (0x02),
				// bit 1 alpha blend (0x01), and bit 2 culling (0x08). Z write is never set. E.g.
				// 0x05 gives 0x0A.
				mdlData.materials[i].renderStateBits =
					((renderState & 0x01) != 0x00 ? ((uint)0x0002) : (uint)0) |
					((renderState & 0x02) != 0x00 ? ((uint)0x0001) : (uint)0) |
					((renderState & 0x04) != 0x00 ? ((uint)0x0008) : (uint)0);
				mdlData.materials[i].sourceBlendFunc = sourceBlendFunc;
				mdlData.materials[i].destBlendFunc = destBlendFunc;
				mdlData.materials[i].alphaTestFunc = alphaTestFunc;
				mdlData.materials[i].alphaTestRef = alphaTestRef;

				mdlData.elements[i] = new ModelData.ElementData();
				mdlData.elements[i].primitiveType = hemMesh[0].primType;
				mdlData.elements[i].materialHash = materialHash;
				
				mdlData.elements[i].indices = new ushort[hemMesh[0].numIndices];
				for (int j = 0; j < hemMesh[0].numIndices; j++)
				{
					// Example: if earlier records held 100 + 20 + 10 vertices, unknown2 is 130 and
					// index 135 becomes 5. The sum and the cast wrap modulo 65536, like the
					// indices themselves.
					mdlData.elements[i].indices[j] = (ushort)(hemMeshReader.ReadUShort() - unknown2);
				}

				mdlData.elements[i].numVertices = hemMesh[0].numVertices;
				// 44 bytes per vertex: 3 position floats, 2 texture coordinate floats, 4 tangent
				// shorts, 4 normal shorts, one packed 32-bit word and 4 blend index bytes. The
				// vertex reader reads these in sequence, so the stride only matters for skipping
				// sub-meshes.
				mdlData.elements[i].vertexStride = 44;

				// Vertices are decoded here rather than by LoadVertexData, so every stream has
				// offset 0 and type 2 (float) and holds already-converted values.
				mdlData.elements[i].vertexStreams = new ModelData.VertexStreamData[6];
				mdlData.elements[i].vertexStreams[0] = new ModelData.VertexStreamData();
				mdlData.elements[i].vertexStreams[0].nameHash = ModelData.kINpositionHash;
				mdlData.elements[i].vertexStreams[0].offset = 0;
				mdlData.elements[i].vertexStreams[0].type = 2;
				mdlData.elements[i].vertexStreams[0].size = 3;
				mdlData.elements[i].vertexStreams[0].normalized = false;
				mdlData.elements[i].vertexStreams[0].data = new float[mdlData.elements[i].numVertices*3];
				mdlData.elements[i].vertexStreams[1] = new ModelData.VertexStreamData();
				mdlData.elements[i].vertexStreams[1].nameHash = ModelData.kINtexCoordHash;
				mdlData.elements[i].vertexStreams[1].offset = 0;
				mdlData.elements[i].vertexStreams[1].type = 2;
				mdlData.elements[i].vertexStreams[1].size = 2;
				mdlData.elements[i].vertexStreams[1].normalized = false;
				mdlData.elements[i].vertexStreams[1].data = new float[mdlData.elements[i].numVertices * 2];
				mdlData.elements[i].vertexStreams[2] = new ModelData.VertexStreamData();
				mdlData.elements[i].vertexStreams[2].nameHash = ModelData.kINtangentHash;
				mdlData.elements[i].vertexStreams[2].offset = 0;
				mdlData.elements[i].vertexStreams[2].type = 2;
				mdlData.elements[i].vertexStreams[2].size = 4;
				mdlData.elements[i].vertexStreams[2].normalized = false;
				mdlData.elements[i].vertexStreams[2].data = new float[mdlData.elements[i].numVertices * 4];
				mdlData.elements[i].vertexStreams[3] = new ModelData.VertexStreamData();
				mdlData.elements[i].vertexStreams[3].nameHash = ModelData.kINnormalHash;
				mdlData.elements[i].vertexStreams[3].offset = 0;
				mdlData.elements[i].vertexStreams[3].type = 2;
				mdlData.elements[i].vertexStreams[3].size = 4;
				mdlData.elements[i].vertexStreams[3].normalized = false;
				mdlData.elements[i].vertexStreams[3].data = new float[mdlData.elements[i].numVertices * 4];
				mdlData.elements[i].vertexStreams[4] = new ModelData.VertexStreamData();
				mdlData.elements[i].vertexStreams[4].nameHash = ModelData.kINblendWeightsHash;
				mdlData.elements[i].vertexStreams[4].offset = 0;
				mdlData.elements[i].vertexStreams[4].type = 2;
				mdlData.elements[i].vertexStreams[4].size = 3;
				mdlData.elements[i].vertexStreams[4].normalized = false;
				mdlData.elements[i].vertexStreams[4].data = new float[mdlData.elements[i].numVertices * 3];
				mdlData.elements[i].vertexStreams[5] = new ModelData.VertexStreamData();
				mdlData.elements[i].vertexStreams[5].nameHash = ModelData.kINblendIndicesHash;
				mdlData.elements[i].vertexStreams[5].offset = 0;
				mdlData.elements[i].vertexStreams[5].type = 2;
				mdlData.elements[i].vertexStreams[5].size = 4;
				mdlData.elements[i].vertexStreams[5].normalized = false;
				mdlData.elements[i].vertexStreams[5].data = new float[mdlData.elements[i].numVertices * 4];

				for (int j = 0; j < hemMesh[0].numVertices; j++)
				{
					mdlData.elements[i].vertexStreams[0].data[j * 3 + 0] = vertexReader.ReadFloat();
					mdlData.elements[i].vertexStreams[0].data[j * 3 + 1] = vertexReader.ReadFloat();
					mdlData.elements[i].vertexStreams[0].data[j * 3 + 2] = vertexReader.ReadFloat();
					mdlData.elements[i].vertexStreams[1].data[j * 2 + 0] = vertexReader.ReadFloat();
					mdlData.elements[i].vertexStreams[1].data[j * 2 + 1] = vertexReader.ReadFloat();
					// Tangent and normal shorts are scaled by 1/32767, as for
					// kSignedShortNormalized.
					mdlData.elements[i].vertexStreams[2].data[j * 4 + 0] = vertexReader.ReadShort()/32767.0f;
					mdlData.elements[i].vertexStreams[2].data[j * 4 + 1] = vertexReader.ReadShort()/32767.0f;
					mdlData.elements[i].vertexStreams[2].data[j * 4 + 2] = vertexReader.ReadShort()/32767.0f;
					mdlData.elements[i].vertexStreams[2].data[j * 4 + 3] = vertexReader.ReadShort()/32767.0f;
					mdlData.elements[i].vertexStreams[3].data[j * 4 + 0] = vertexReader.ReadShort()/32767.0f;
					mdlData.elements[i].vertexStreams[3].data[j * 4 + 1] = vertexReader.ReadShort()/32767.0f;
					mdlData.elements[i].vertexStreams[3].data[j * 4 + 2] = vertexReader.ReadShort()/32767.0f;
					mdlData.elements[i].vertexStreams[3].data[j * 4 + 3] = vertexReader.ReadShort()/32767.0f;
					// The packed word is split as for kX11Y11Z10Normalized: sign-extended 11, 11
					// and 10-bit fields scaled by 1023, 1023 and 511, stored as the blend weight
					// stream.
					int packed = vertexReader.ReadInt();
					mdlData.elements[i].vertexStreams[4].data[j * 3 + 0] = ((packed << 21) >> 21) / 1023.0f;
					mdlData.elements[i].vertexStreams[4].data[j * 3 + 1] = ((packed << 10) >> 21) / 1023.0f;
					mdlData.elements[i].vertexStreams[4].data[j * 3 + 2] = ((packed >> 22)) / 511.0f;
					// Blend indices are copied as whole numbers into the float array.
					mdlData.elements[i].vertexStreams[5].data[j * 4 + 0] = vertexReader.ReadUChar();
					mdlData.elements[i].vertexStreams[5].data[j * 4 + 1] = vertexReader.ReadUChar();
					mdlData.elements[i].vertexStreams[5].data[j * 4 + 2] = vertexReader.ReadUChar();
					mdlData.elements[i].vertexStreams[5].data[j * 4 + 3] = vertexReader.ReadUChar();
				}

				// Moves both readers past the second and third sub-meshes, at 2 bytes per index
				// and 44 per vertex, so the next record's first sub-mesh lines up.
				hemMeshReader.m_offset += ((uint)hemMesh[1].numIndices + hemMesh[2].numIndices) * 2;
				vertexReader.m_offset += ((uint)hemMesh[1].numVertices + hemMesh[2].numVertices) * mdlData.elements[i].vertexStride;

				unknown2 += hemMesh[0].numVertices;
				unknown2 += hemMesh[1].numVertices;
				unknown2 += hemMesh[2].numVertices;
			}

			// This format has no bound to read; it is set to 0, 0, 0, 1.
			mdlData.bound = new float[4];
			mdlData.bound[0] = 0.0f;
			mdlData.bound[1] = 0.0f;
			mdlData.bound[2] = 0.0f;
			mdlData.bound[3] = 1.0f;

			return mdlData;
		}
	}
}
