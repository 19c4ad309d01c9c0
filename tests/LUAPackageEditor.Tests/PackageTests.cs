/*
 * Saves arcade packages to XML in the temp folder, reads them back and checks titles and assets.
 * Each asset is added by file name and name, and the extension decides its asset class, as the
 * expected type names show. ArcadeGame is reloaded with CreateFromFile and ArcadePackage with a
 * plain XmlSerializer, and every test deletes its file after reading it. One test drives a save
 * that fails and shows a message, closing that message from a WinForms timer so the save can
 * return.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using LUAPackageEditor;
using NUnit.Framework;

namespace LUAPackageEditor.Tests
{
    public class PackageTests
    {
        [Test]
        public void ArcadeGameSavesAndLoadsItsResources()
        {
            string dir = Path.GetTempPath();
            ArcadeGame game = ArcadeGame.Create("Pong", dir);
            game.Title = "Pong";
            game.AddAsset("tex\\black.jpg", "BlackTex");
            game.AddAsset("boom.WAV", "Boom");
            game.AddAsset("music.bnk", "Music");
            string file = Path.Combine(dir, "Pong.xml");
            game.Save(file);

            ArcadeGame loaded = ArcadeGame.CreateFromFile(file);
            File.Delete(file);
            Assert.That(loaded.Title, Is.EqualTo("Pong"));
            // Assets come back in the order they were added, each as the class its extension
            // chose; boom.WAV shows that an upper-case extension is matched too.
            Assert.That(loaded.Assets.Select(a => a.GetType().Name + " " + a.Name + " " + a.SourceFile), Is.EqualTo(new[]
                { "TextureAsset BlackTex tex\\black.jpg", "SoundStreamAsset Boom boom.WAV", "SoundBankAsset Music music.bnk" }));
        }

        [Test]
        public void EditingAnAssetOfALoadedArcadeGameMarksItChanged()
        {
            string dir = Path.GetTempPath();
            ArcadeGame game = ArcadeGame.Create("Pong", dir);
            game.AddAsset("tex\\black.jpg", "BlackTex");
            string file = Path.Combine(dir, "PongEdited.xml");
            game.Save(file);

            ArcadeGame loaded = ArcadeGame.CreateFromFile(file);
            File.Delete(file);
            // Dirty is not public, so it is read by reflection on the loaded instance.
            PropertyInfo dirty = typeof(ArcadeGame).GetProperty("Dirty", BindingFlags.NonPublic | BindingFlags.Instance);
            bool afterLoad = (bool)dirty.GetValue(loaded);
            loaded.Assets[0].Name = "WhiteTex";
            // A fresh load must not count as a change, while renaming one of the loaded assets
            // must mark the game dirty.
            Assert.That(new[] { afterLoad, (bool)dirty.GetValue(loaded) }, Is.EqualTo(new[] { false, true }));
        }

        [Test]
        public void ArcadeGameKeepsItsSavedFileWhenASaveFails()
        {
            string dir = Path.GetTempPath();
            ArcadeGame game = ArcadeGame.Create("Pong", dir);
            game.Title = "Pong";
            string file = Path.Combine(dir, "PongKept.xml");
            game.Save(file);
            // The text of the good save is kept to compare with the file after the failing one.
            string saved = File.ReadAllText(file);

            // an arcade game cannot write an animation, so this save fails and shows its message
            game.AddAsset("walk.anim", "Walk");
            // A Forms timer only ticks while messages are pumped, which happens while the failed
            // save's message is shown. Each tick closes every open form, so Save returns instead
            // of waiting for a click.
            using (var closer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                // OpenForms is copied with ToArray first, since closing a form removes it from
                // that collection while it is being walked.
                closer.Tick += delegate { foreach (var form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToArray()) form.Close(); };
                closer.Start();
                game.Save(file);
            }

            string after = File.ReadAllText(file);
            File.Delete(file);
            // The failed save must leave the earlier file exactly as it was.
            Assert.That(after, Is.EqualTo(saved));
        }

        [Test]
        public void ArcadePackageSavesAnimationsAndModelsWithItsHeader()
        {
            ArcadePackage package = new ArcadePackage();
            package.HeaderElement.Title = "Heroes";
            package.AddAsset("walk.anim", "Walk");
            package.AddAsset("hero.mdl", "Hero");
            string file = Path.GetTempFileName();
            package.Save(file);

            ArcadePackage loaded;
            using (FileStream stream = File.OpenRead(file))
            {
                // Reading with XmlSerializer directly shows the saved file is ordinary XML
                // serialization of ArcadePackage, with each asset's subclass restored.
                loaded = (ArcadePackage)new XmlSerializer(typeof(ArcadePackage)).Deserialize(stream);
            }
            File.Delete(file);
            Assert.That(loaded.HeaderElement.Title, Is.EqualTo("Heroes"));
            Assert.That(loaded.Assets.Select(a => a.GetType()), Is.EqualTo(new[] { typeof(AnimationAsset), typeof(ModelAsset) }));
        }
    }
}
