/*
 * Builds a temporary tree of three .mdl files, with texture paths between NUL bytes, and runs the
 * lister's entry point on it. The XML list of AssetRecord that it writes is read back and checked,
 * and the tree is deleted in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using NUnit.Framework;
using SceneAssetLister;

namespace SceneAssetLister.Tests
{
	[TestFixture]
	public class SceneAssetListerTests
	{
		[Test]
		public void ListsTheTexturesOfEveryModelButPcOnesAndIgnoredTypes()
		{
			string dir = Path.Combine(Path.GetTempPath(), "sal-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			try
			{
				// room.mdl holds a texture and a lightmap, and the lightmap is dropped by
				// -ignoretype lightmaps.
				File.WriteAllText(Path.Combine(dir, "room.mdl"), "MDL\0textures\\wall.dds\0scene_lightmaps\\lm.dds\0");
				File.WriteAllText(Path.Combine(dir, "sub", "Floor.mdl"), "MDL\0Textures\\Floor.dds\0");
				// roompc.mdl yields no record, so only two records are expected.
				File.WriteAllText(Path.Combine(dir, "roompc.mdl"), "MDL\0textures\\pc.dds\0");
				string output = Path.Combine(dir, "out.xml");

				// Options.Opts is replaced with a new instance, so the static options start from
				// defaults before the entry point parses the arguments.
				Options.Opts = new Options();
				typeof(AssetRecords).Assembly.EntryPoint.Invoke(null, new object[] {
					new[] { "-searchroot", dir, "-outputfile", output, "-ignoretype", "lightmaps" } });

				List<AssetRecord> records;
				using (var stream = File.OpenRead(output))
					records = (List<AssetRecord>)new XmlSerializer(typeof(List<AssetRecord>)).Deserialize(stream);
				// Records are sorted by path, so the checks do not depend on the order the files
				// were scanned.
				records.Sort((a, b) => string.CompareOrdinal(a.AssetPath, b.AssetPath));
				Assert.AreEqual(2, records.Count);
				// Paths come out lower-cased with '/' separators, and MdlName is the lower-cased
				// file name without the sub folder.
				Assert.AreEqual("textures/floor.dds", records[0].AssetPath);
				Assert.AreEqual("floor.mdl", records[0].MdlName);
				Assert.AreEqual("textures/wall.dds", records[1].AssetPath);
				Assert.AreEqual("textures", records[1].AssetType);
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}
}
