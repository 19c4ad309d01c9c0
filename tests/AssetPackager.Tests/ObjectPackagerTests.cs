using System;
using System.IO;
using System.Linq;
using AssetPackager;
using Home.BAR;
using Home.Object;
using NUnit.Framework;

namespace AssetPackager.Tests
{
	[TestFixture]
	public class ObjectPackagerTests
	{
		[Test]
		public void PackagesAnObjectWithItsResourcesUnderItsUuid()
		{
			string top = Path.Combine(Path.GetTempPath(), "objpkg-" + Guid.NewGuid().ToString("N"));
			string tools = Path.Combine(top, "Tools");
			foreach (string dir in new[] { "ArtTools", "config", "Pipeline" })
				Directory.CreateDirectory(Path.Combine(tools, dir));
			File.WriteAllText(Path.Combine(tools, "config", "HomeToolsConfig.xml"), "<HomeToolsConfig><ProjectRoots><Path>[HDKRoot]/../Project/</Path></ProjectRoots></HomeToolsConfig>");
			Home.Core.FileUtils.Primer.Initialise(tools);
			string root = Path.Combine(top, "Project");
			string objects = Path.Combine(root, "build", "objects");
			Directory.CreateDirectory(objects);
			try
			{
				ObjectManager.Create(objects, root, Path.Combine(TestContext.CurrentContext.TestDirectory, "schema"));
				IObjectDef chair = ObjectManager.Instance.CreateObject();
				chair.GetComponent("header").SetValue("author", "Ann");
				Directory.CreateDirectory(Path.Combine(root, "build", "models"));
				File.WriteAllText(Path.Combine(root, "build", "models", "chair.mdl"), "MDL");
				chair.AddLocalResource(new ObjectLocalResource("chair", "model", "models/chair.mdl", false));
				chair.Write();
				string folder = Path.Combine(objects, chair.Uuid.ToString());

				var packager = new ObjectPackager(Path.Combine(folder, "object.xml"), root);
				packager.Options.AddSource = false;
				packager.FindAssets();
				string dest = Path.Combine(top, "out");
				Directory.CreateDirectory(dest);
				packager.WriteArchive(dest);

				string bar = Directory.GetFiles(dest, "*.BAR").Single();
				var archive = new BARArchive(bar, dest);
				archive.Load();
				string remapped = ("objects/" + chair.Uuid + "/chair.mdl").ToLower();
				CollectionAssert.Contains(archive.TableOfContents.Select(e => e.Path.ToLower()).ToList(), remapped);
			}
			finally
			{
				Home.Object.Search.Finder.Close();
				Directory.Delete(top, true);
			}
		}
	}
}
