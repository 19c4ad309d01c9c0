/*
 * Runs SceneUpdaterApp's entry point on a temporary scene in the gap namespace and reads back the
 * version the file ends up with.
 */
using System.IO;
using System.Reflection;
using NUnit.Framework;

namespace SceneUpdaterApp.Tests
{
    public class SceneUpdaterAppTests
    {
        [Test]
        public void UpgradesTheInputToTheAskedVersion()
        {
            string input = Path.GetTempFileName();
            File.WriteAllText(input, "<gap:game xmlns=\"gap\" xmlns:gap=\"gap\"><gap:gameObjectFolder/></gap:game>");
            Assembly app = Assembly.Load("SceneUpdaterApp");

            // "-o input" writes over the input file. The version is passed with spaces around it,
            // and the file must still end up at 0.5.1.
            app.EntryPoint.Invoke(null, new object[] { new[] { "-input", input, "-o", "input", "-v", " 0.5.1 " } });

            Assert.AreEqual("0.5.1", new SceneUpdaterLib.SceneUpdater(input, input).GetFileVersion(input));
            File.Delete(input);
        }
    }
}
