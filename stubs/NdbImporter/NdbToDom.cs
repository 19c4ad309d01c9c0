// Stand-in for the native .ndb importer (PridarenNdb.NdbToDom, outside native code) that 077's
// DomNdbPersister calls. It reads the scene database layout that 077's typed views and its
// schema (ITScene1.xsd) name, from this binary form (little-endian; a string is an int32 byte
// count and UTF-8 bytes):
//   "NDB1", string name,
//   int32 shader count, each: string name, string fileName, string texPath,
//   int32 mesh count, each: string fullDagPath,
//     int32 vertex data count, each: string name, int32 stride, int32 count, stride * count float32,
//     int32 region count, each: int32 cgfxShaderIndex, int32 primset count, each: int32 itemSize,
//       int32 count, int32 binding count, that many strings (sources), count * itemSize * bindings int32 indexes.
using System;
using System.IO;
using System.Text;
using Pridaren.Dom;

namespace PridarenNdb
{
    public static class NdbToDom
    {
        /// <summary>Fills the SceneDb root with the shaders and meshes of the .ndb file at the path.</summary>
        public static void PopulateRootDomObject(string path, DomObject root)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "NDB1")
                    throw new InvalidDataException(path + " is not an .ndb scene database");
                root.SetAttribute("name", ReadString(reader));

                DomObject shaders = root.GetOrCreateChild("cgfxShaders");
                for (int s = reader.ReadInt32(); s > 0; s--)
                {
                    DomObject shader = Add(shaders, "cgfxShader");
                    shader.SetAttribute("name", ReadString(reader));
                    shader.SetAttribute("fileName", ReadString(reader));
                    shader.SetAttribute("texPath", ReadString(reader));
                }

                DomObject meshes = root.GetOrCreateChild("numeshes");
                for (int m = reader.ReadInt32(); m > 0; m--)
                {
                    DomObject mesh = Add(meshes, "numesh");
                    mesh.SetAttribute("fullDagPath", ReadString(reader));
                    DomObject vertexSets = mesh.GetOrCreateChild("vertexsets");
                    for (int v = reader.ReadInt32(); v > 0; v--)
                    {
                        DomObject data = Add(vertexSets, "vertexData");
                        data.SetAttribute("name", ReadString(reader));
                        int stride = reader.ReadInt32(), count = reader.ReadInt32();
                        data.SetAttribute("stride", stride);
                        data.SetAttribute("count", count);
                        float[] values = new float[stride * count];
                        for (int i = 0; i < values.Length; i++)
                            values[i] = reader.ReadSingle();
                        data.Value = values;
                    }
                    DomObject regions = mesh.GetOrCreateChild("regions");
                    for (int r = reader.ReadInt32(); r > 0; r--)
                    {
                        DomObject region = Add(regions, "region");
                        region.SetAttribute("cgfxShaderIndex", reader.ReadInt32());
                        for (int p = reader.ReadInt32(); p > 0; p--)
                            ReadPrimSet(reader, Add(region, "primset"));
                    }
                }
            }
        }

        private static void ReadPrimSet(BinaryReader reader, DomObject primSet)
        {
            int itemSize = reader.ReadInt32(), count = reader.ReadInt32(), bindings = reader.ReadInt32();
            primSet.SetAttribute("itemSize", itemSize);
            primSet.SetAttribute("count", count);
            for (int b = 0; b < bindings; b++)
                Add(primSet, "binding").SetAttribute("source", ReadString(reader));
            int[] indexes = new int[count * itemSize * bindings];
            for (int i = 0; i < indexes.Length; i++)
                indexes[i] = reader.ReadInt32();
            primSet.GetOrCreateChild("indexes").Value = indexes;
        }

        private static DomObject Add(DomObject parent, string childName)
        {
            DomObject child = parent.CreateChild(childName);
            parent.AddChild(childName, child);
            return child;
        }

        private static string ReadString(BinaryReader reader)
        {
            return Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
        }
    }
}
