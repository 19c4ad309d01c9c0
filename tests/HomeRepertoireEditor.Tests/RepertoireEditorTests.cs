using System.IO;
using Home.Anim.Repertoire;
using Home.Object;
using Home.Plugin;
using Home.RepertoireEditor;
using NUnit.Framework;

namespace Home.Tests.RepertoireEditor
{
	[TestFixture]
	public class RepertoireEditorTests
	{
		[Test]
		public void RepertoireIsWrittenToTheObjectAndReadBack()
		{
			IObjectDef created = ObjectManager.Instance.CreateObject();
			using (RepertoireEditorForm form = new RepertoireEditorForm(created))
			{
				string file = Path.Combine(ObjectManager.BuildFolder, "anims", "dancer.rep.xml");
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				Assert.IsTrue(RepertoireManager.Instance.IsValidResourcePath(file));
				Assert.IsTrue(RepertoireManager.Instance.AddRepertoire("dancer", file, RepertoireResource.RigType.Female, "Dancer", false));
				RepertoireResource rep = RepertoireManager.Instance.Repertoires[0];
				Behaviour dance = rep.AddNewBehaviour();
				dance.Name = "dance";
				RepertoireManager.Instance.WriteObjectRepertoires();
				created.Write();
			}

			ObjectManager.Instance.ClearCache();
			IObjectDef loaded = ObjectManager.Instance.GetObject(created.Uuid);
			PluginResult result = new PluginResult();
			Assert.IsTrue(RepertoireManager.Instance.SelectObject(loaded, result));
			RepertoireResource back = RepertoireManager.Instance.Repertoires[0];
			Assert.AreEqual("dancer", back.Name);
			Assert.AreEqual(RepertoireResource.RigType.Female, back.TargetRig);
			Assert.AreEqual("dance", back.GetBehaviours()[0].Name);
		}
	}
}
