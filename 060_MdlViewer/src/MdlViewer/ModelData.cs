/*
 * Holds a loaded model in a form shared by all loaders and picks a loader from the file name.
 * Nested classes describe elements with index and vertex stream data, materials with constants and
 * textures, and related records. The uint constants are name hashes used as texture slot and
 * vertex stream keys.
 */
using System;

namespace MdlViewer
{
	public class ModelData
	{
		public const uint kColourMapHash = 0x64C24DD8;
		public const uint kNormalMapHash = 0xCA02FDF9;
		public const uint kSpecularMapHash = 0xBDC2AFC4;
		public const uint kLighting0MapHash = 0xDD3912D2;
		public const uint kLighting1MapHash = 0x658575B7;
		public const uint kLighting2MapHash = 0x7730DA59;
		public const uint kEmissiveMapHash = 0x9F4DE916;
		public const uint kEnvMapHash = 0x2AF3C390;

		public const uint kINpositionHash = 0xD0333CC7;
		public const uint kINnormalHash = 0x58150554;
		public const uint kINtexCoordHash = 0x8D93833B;
		public const uint kINtangentHash = 0x3D00C784;
		public const uint kINblendIndicesHash = 0x6C90458C;
		public const uint kINblendWeightsHash = 0x76752DAF;
		public const uint kINiceHash = 0xF54A66C1;
		public const uint kINlomHash = 0x51EF6314;
		public const uint kINrad0Hash = 0x57C8BD5D;
		public const uint kINrad1Hash = 0x20CF8DCB;
		public const uint kINrad2Hash = 0xB9C6DC71;

		public char majorVersion;
		public char minorVersion;
		public uint skeletonKey;
		public uint jointCount;
		public ElementData[] elements;
		public MaterialData[] materials;
		/// <summary>
		/// Four floats, read from the binary file's bound table or fixed by the HEM loader.
		/// </summary>
		public float[] bound;
		public LodNodeData[] lodNodes;
		public byte[] tag;
		public static Home.Model.Load.HashMap hashMap;

		/// <summary>
		/// Looks for ".xml", then ".mdl", then ".hem" anywhere after the first character of the
		/// lower-cased name, in that order, so "a.mdl.xml" goes to the XML loader. Any other name
		/// returns null.
		/// </summary>
		public static ModelData Load(string filename)
		{
			string lcfn = filename.ToLower();

			if (lcfn.IndexOf(".xml") > 0)
				return ModelXmlData.Load(filename);

			if (lcfn.IndexOf(".mdl") > 0)
				return ModelBinaryData.Load(filename);

			if (lcfn.IndexOf(".hem") > 0)
				return ModelHemData.Load(filename);

			return null;
		}

		public class ElementData
		{
			public uint nameHash;
			public uint primitiveType;
			public ushort[] indices;
			public uint numVertices;
			public uint vertexStride;
			public VertexStreamData[] vertexStreams;
			public uint materialHash;
			public BlendTargetData[] blendTargets;
			public BlendShapeData blendShape;
			public uint flags;
			public float[] bound;
			public short endLodNodeIndex;
			public ClothData clothData;
		}

		public class VertexStreamData
		{
			public uint nameHash;
			/// <summary>
			/// Byte position of this stream within one interleaved vertex.
			/// </summary>
			public uint offset;
			public uint type;
			/// <summary>
			/// Component count per vertex. data holds numVertices * size floats, tripled for the
			/// packed X11Y11Z10 type.
			/// </summary>
			public uint size;
			public bool normalized;
			public float[] data;
		}

		public class BlendTargetData
		{
			public uint nameHash;
			public uint index;
		}

		public class BlendStreamData
		{
			public float scale;
			public BlendElement[] elements;
		}

		public class BlendElement
		{
			public ushort index;
			public float[] delta;
		}

		public class BlendShapeData
		{
			public BlendStreamData[] streams;
			public uint positionHash;
		}

		public class ClothData
		{
			public float clothMass;
			public float clothRelax;
			public float windAmount;
			public float windFreq;
			public float windVariation;
			public float windAngle;
		}

		public class LodNodeData
		{
			public float[] bound;
			public float threshold;
			public ushort flags;
			public ushort numChildren;
			public ushort childArrayOffset;
		}

		public class MaterialData
		{
			public string filename;
			public uint materialHash;
			public uint materialInstanceHash;
			public uint[] constantHashes;
			/// <summary>
			/// Four floats per entry of constantHashes, in the same order.
			/// </summary>
			public float[] constantData;
			/// <summary>
			/// textureHashes[i] names the slot that textures[i] fills.
			/// </summary>
			public uint[] textureHashes;
			public TextureData[] textures;
			public uint renderStateBits;
			public ushort sourceBlendFunc;
			public ushort destBlendFunc;
			public uint alphaTestFunc;
			public float alphaTestRef;
			public MaterialAttribute[] materialAttributes;

			/// <summary>
			/// Each accessor tests one bit of renderStateBits: 0x01 alpha blend, 0x02 alpha test,
			/// 0x04 Z write, 0x08 culling.
			/// </summary>
			public bool IsAlphaBlendEnabled() { return (renderStateBits & 0x01) != 0x00; }
			public bool IsAlphaTestEnabled() { return (renderStateBits & 0x02) != 0x00; }
			public bool IsZWriteEnabled() { return (renderStateBits & 0x04) != 0x00; }
			public bool IsCullEnabled() { return (renderStateBits & 0x08) != 0x00; }
		}

		public class TextureData
		{
			public string filename;
			public uint wrapBits;
			public uint borderColour;
			public float lodMin;
			public float lodMax;
			public float lodBias;
		}

		public class MaterialAttribute
		{
			public uint name;
			public uint data;
		}

		/// <summary>
		/// Values are the type bytes read from vertex stream descriptors and also index
		/// streamMultiplier in the binary loader. Type 6 packs three components into one 32-bit
		/// word.
		/// </summary>
		public enum StreamTypes : uint
		{
			kSignedShortNormalized = 1,
			kFloat = 2,
			kHalfFloat = 3,
			kUnsignedByteNormalized = 4,
			kSignedShort = 5,
			kX11Y11Z10Normalized = 6,
			kUnsignedByte = 7,
		};
	}
}
