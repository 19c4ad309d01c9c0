using System;
using System.IO;
using System.Linq;
using AssetPackager;
using Home.BAR;
using ICSharpCode.SharpZipLib.Zip;
using NUnit.Framework;

namespace AssetPackager.Tests
{
	[TestFixture]
	public class WriteArchiveTests
	{
		[TestCase(false, "textures/wall.dds")]
		[TestCase(true, "textures/wall.gtf")]
		public void PackagesASceneWithItsModelsAndTexturesIntoBarMapManifestAndZip(bool runProcessors, string texture)
		{
			string top = Path.Combine(Path.GetTempPath(), "pkg-" + Guid.NewGuid().ToString("N"));
			string tools = Path.Combine(top, "Tools");
			foreach (string dir in new[] { "ArtTools", "config", "Pipeline" })
				Directory.CreateDirectory(Path.Combine(tools, dir));
			File.WriteAllText(Path.Combine(tools, "config", "HomeToolsConfig.xml"), "<HomeToolsConfig><HdkVersion>1</HdkVersion><HomeVersion>2</HomeVersion></HomeToolsConfig>");
			Home.Core.FileUtils.Primer.Initialise(tools);
			string root = Path.Combine(top, "res");
			string build = Path.Combine(root, "build");
			Directory.CreateDirectory(Path.Combine(build, "models"));
			Directory.CreateDirectory(Path.Combine(build, "textures"));
			File.WriteAllText(Path.Combine(build, "models", "room.mdl"), "MDL\0textures\\wall.dds\0");
			File.WriteAllText(Path.Combine(build, "textures", "wall.dds"), "DDS  texture");
			File.WriteAllText(Path.Combine(build, "level.scene"), "<game xmlns='urn:scene'><assetFolder><asset source='file://resource_root/build/models/room.mdl'/></assetFolder></game>");
			string dest = Path.Combine(top, "out");
			Directory.CreateDirectory(dest);
			try
			{
				var packager = new ScenePackager(Path.Combine(build, "level.scene"), root);
				packager.Options.AddSource = false;
				packager.Options.CreateZip = true;
				packager.Options.RunProcessors = runProcessors;
				packager.Options.ZipCopyDirectory = Path.Combine(top, "packages");
				packager.FindAssets();
				packager.WriteArchive(dest);

				var bar = new BARArchive(Path.Combine(dest, "level.BAR"), dest);
				bar.Load();
				CollectionAssert.AreEquivalent(new[] { "level.scene", "models/room.mdl", texture }, bar.TableOfContents.Select(e => e.Path.ToLower()));
				Assert.AreEqual("DDS  texture", System.Text.Encoding.ASCII.GetString(bar.GetFileData(HashedFileName.FromPath(texture))));
				using (var zip = new ZipFile(Path.Combine(top, "packages", "level.zip")))
					CollectionAssert.AreEquivalent(new[] { "level.BAR", "level.map", "level.manifest" }, zip.Cast<ZipEntry>().Select(e => e.Name));
			}
			finally
			{
				Directory.Delete(top, true);
			}
		}
	}
}
