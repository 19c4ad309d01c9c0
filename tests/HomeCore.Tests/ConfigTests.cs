/*
 * Reads the config written by ToolsTree and checks its profile and source control values. It then
 * saves a new project path and checks that PathUtils.GetProjectRoot resolves it.
 */
using System.IO;
using NUnit.Framework;

namespace Home.Core.Tests
{
    [TestFixture]
    public class ConfigTests : ToolsTree
    {
        [Test]
        public void ConfigIsReadAndSavedBack()
        {
            Config config = new Config();
            // The callers' spellings of one profile or source control name the same value.
            Assert.AreEqual(Config.ProfileType.Coder, config.Profile);
            Assert.AreEqual(Config.SourceControlType.PERFORCE, config.SourceControl);
            // Internal and INTERNAL compare equal, so both spellings are one enum value.
            Assert.AreEqual(Config.ProfileType.Internal, Config.ProfileType.INTERNAL);

            config.ProjectPath = "[HDKRoot]/../Other/";
            // Saved over ConfigPath, so GetProjectRoot picks up the new path, with [HDKRoot]
            // replaced by the tools root.
            config.Save(Config.ConfigPath);
            Assert.AreEqual(PathUtils.Simplify(Path.Combine(Root, "../Other/")), PathUtils.GetProjectRoot());
        }
    }
}
