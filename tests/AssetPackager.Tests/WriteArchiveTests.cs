/*
 * Tests ScenePackager, which collects a scene's assets into BAR archives plus a map, a manifest
 * and a zip. MakeScene builds a throwaway tools root and a scene that names a model, and the model
 * names a texture. Each test then calls FindAssets before WriteArchive and reads the results back
 * through Entries, BARArchive and ZipFile. The last test uses FindAssetsAsync on a missing scene
 * and waits on the progress and completion events.
 */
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
		/// <summary>
		/// With RunProcessors on, the texture is stored as .gtf instead of .dds.
		/// </summary>
		[TestCase(false, "textures/wall.dds")]
		[TestCase(true, "textures/wall.gtf")]
		public void PackagesASceneWithItsModelsAndTexturesIntoBarMapManifestAndZip(bool runProcessors, string texture)
		{
			string top = MakeScene();
			string build = Path.Combine(top, "res", "build");
			string dest = Path.Combine(top, "out");
			try
			{
				var packager = new ScenePackager(Path.Combine(build, "level.scene"), Path.Combine(top, "res"));
				packager.Options.AddSource = false;
				packager.Options.RunProcessors = runProcessors;
				// With ZipCopyDirectory set, the zip is written to packages; without it, the next
				// test finds the zip in the output folder.
				packager.Options.ZipCopyDirectory = Path.Combine(top, "packages");
				packager.FindAssets();
				packager.WriteArchive(dest);

				CollectionAssert.AreEquivalent(new[] { "level.scene", "models/room.mdl", texture }, Entries(Path.Combine(dest, "level.BAR")));
				var bar = new BARArchive(Path.Combine(dest, "level.BAR"), dest);
				bar.Load();
				// BAR entries are fetched by the hash of their path; the stored bytes match the
				// source texture even when the entry is the .gtf name.
				Assert.AreEqual("DDS  texture", System.Text.Encoding.ASCII.GetString(bar.GetFileData(HashedFileName.FromPath(texture))));
				using (var zip = new ZipFile(Path.Combine(top, "packages", "level.zip")))
					CollectionAssert.AreEquivalent(new[] { "level.BAR", "level.map", "level.manifest" }, zip.Cast<ZipEntry>().Select(e => e.Name));
			}
			finally
			{
				Directory.Delete(top, true);
			}
		}

		[Test]
		public void IndividualBarsTakeTheChosenAssetsWithTheirTexturesOutOfTheMainBar()
		{
			string top = MakeScene();
			string dest = Path.Combine(top, "out");
			try
			{
				var packager = new ScenePackager(Path.Combine(top, "res", "build", "level.scene"), Path.Combine(top, "res"));
				packager.Options.AddSource = false;
				packager.Options.PackageMethod = PackageMethod.eIndividualBars;
				// The chosen model goes into its own room.BAR together with the texture it names,
				// leaving only the scene in level.BAR.
				packager.Options.IndividualBarSource.Add("room.mdl");
				packager.FindAssets();
				packager.WriteArchive(dest);

				CollectionAssert.AreEquivalent(new[] { "level.scene" }, Entries(Path.Combine(dest, "level.BAR")));
				CollectionAssert.AreEquivalent(new[] { "models/room.mdl", "textures/wall.dds" }, Entries(Path.Combine(dest, "room.BAR")));
				using (var zip = new ZipFile(Path.Combine(dest, "level.zip")))
					CollectionAssert.IsSubsetOf(new[] { "level.BAR", "room.BAR", "room.map" }, zip.Cast<ZipEntry>().Select(e => e.Name));
			}
			finally
			{
				Directory.Delete(top, true);
			}
		}

		[Test]
		public void AFindThatFailsReportsTheErrorAndStillCompletes()
		{
			// The scene path is inside a random folder that does not exist, so the find fails.
			var packager = new ScenePackager(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "level.scene"), Path.GetTempPath());
			string error = null;
			var completed = new System.Threading.ManualResetEvent(false);
			// Both handlers are attached before FindAssetsAsync starts, so no message is missed.
			packager.OnAssetFindProgress += msg => { if (msg.StartsWith("Error:")) error = msg; };
			packager.OnAssetFindCompleted += () => completed.Set();
			packager.FindAssetsAsync();

			Assert.IsTrue(completed.WaitOne(10000));
			// Polls every 50 ms for up to 5 seconds until the error message has been captured.
			Assert.That(() => error, Is.Not.Null.After(5000, 50));
		}

		static string[] Entries(string barFile)
		{
			var bar = new BARArchive(barFile, Path.GetDirectoryName(barFile));
			bar.Load();
			// Paths are lowercased so the checks do not depend on the letter case stored in the
			// archive.
			return bar.TableOfContents.Select(e => e.Path.ToLower()).ToArray();
		}

		/// <summary>A tools root and, under res/build, level.scene naming models/room.mdl, which names textures/wall.dds.</summary>
		static string MakeScene()
		{
			// A new GUID folder for each call keeps runs from touching each other's files.
			string top = Path.Combine(Path.GetTempPath(), "pkg-" + Guid.NewGuid().ToString("N"));
			string tools = Path.Combine(top, "Tools");
			foreach (string dir in new[] { "ArtTools", "config", "Pipeline" })
				Directory.CreateDirectory(Path.Combine(tools, dir));
			File.WriteAllText(Path.Combine(tools, "config", "HomeToolsConfig.xml"), "<HomeToolsConfig><HdkVersion>1</HdkVersion><HomeVersion>2</HomeVersion></HomeToolsConfig>");
			// The tools root is set up here, before any ScenePackager is created in these tests.
			Home.Core.FileUtils.Primer.Initialise(tools);
			string root = Path.Combine(top, "res");
			string build = Path.Combine(root, "build");
			Directory.CreateDirectory(Path.Combine(build, "models"));
			Directory.CreateDirectory(Path.Combine(build, "textures"));
			// The model file holds an MDL header and a null-terminated texture path; that path is
			// how the packager finds wall.dds.
			File.WriteAllText(Path.Combine(build, "models", "room.mdl"), "MDL\0textures\\wall.dds\0");
			File.WriteAllText(Path.Combine(build, "textures", "wall.dds"), "DDS  texture");
			// The asset URL begins with resource_root, and build/models/room.mdl exists under the
			// res folder passed to ScenePackager.
			File.WriteAllText(Path.Combine(build, "level.scene"), "<game xmlns='urn:scene'><assetFolder><asset source='file://resource_root/build/models/room.mdl'/></assetFolder></game>");
			Directory.CreateDirectory(Path.Combine(top, "out"));
			return top;
		}
	}
}
