/*
 * Tests the model viewer's GLView control in three ways: restoring and reporting camera state as
 * JSON, building a material when the view sits in a host with no program form, and loading,
 * framing and screenshotting a model inside a shown form. The one-time setup writes the object
 * manager's private static resource root by reflection, so texture lookups resolve under the test
 * directory. Several checks read the static Settings that loading a model fills in.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Home.Editors.Viewer.Views._3DModel;
using MdlViewer;
using Newtonsoft.Json;
using NUnit.Framework;

namespace MdlViewer.Tests
{
    [TestFixture]
    public class GLViewTests
    {
        // The view reads textures from the object manager's build folder; a host sets it up first.
        [OneTimeSetUp]
        public void SetResourceRoot()
        {
            // The field is non-public, so reflection is needed, and the target is null because the
            // field is static.
            typeof(Home.Object.ObjectManager).GetField("m_resourceRoot", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, TestContext.CurrentContext.TestDirectory);
        }

        [Test]
        public void CameraStateRoundTripsThroughJson()
        {
            string json = "{\"Name\":\"front\",\"State\":{\"Azimuth\":1.5,\"Elevation\":-0.25,\"Distance\":7.0,\"Focus\":{\"X\":1.0,\"Y\":2.0,\"Z\":3.0}}}";
            using (var view = new GLView())
            {
                view.SetView(JsonConvert.DeserializeObject<ViewPortState>(json));
                // The expected result is the input string itself, so property order and number
                // formatting must match exactly what GetState writes.
                Assert.AreEqual(json, view.GetState("front"));
            }
        }

        [Test]
        public void MaterialInAHostViewLoadsItsTexturesWithoutTheProgramsForm()
        {
            using (new GLView())
            {
                Settings.m_curPathname = "room.mdl";
                var data = new ModelData.MaterialData { textureHashes = new uint[] { 0x64c24dd8 },
                    textures = new[] { new ModelData.TextureData { filename = "/textures/missing.dds" } } };
                // The texture file does not exist, so the colour-map slot is expected to stay 0
                // and the constructor must not fail.
                Assert.AreEqual(0u, new Material(data).m_textures[(int)Material.Textures.ColourMap]);
            }
        }

        [Test]
        public void ShownViewLoadsTheModelAndFramesIt()
        {
            using (var form = new Form { ClientSize = new Size(160, 120) })
            using (var view = new GLView { Dock = DockStyle.Fill })
            {
                // Showing the form gives the docked view a real 160 by 120 window before the model
                // is loaded and drawn.
                form.Controls.Add(view);
                form.Show();
                object saved = null;
                // The handler keeps whatever SaveScreenshot passes, so the test can check it is
                // the same bitmap TakeScreenshot returns.
                view.SaveScreenshot += (display, data) => saved = data;
                view.DisplayData(Path.Combine(TestContext.CurrentContext.TestDirectory, "quad.mdl"));
                Assert.AreEqual(1, Settings.numMeshes);
                Assert.AreEqual(4, Settings.numVertices);
                Assert.AreEqual("HM1.2", Settings.modelVersion);
                var state = JsonConvert.DeserializeObject<ViewPortState>(view.GetState("model"));
                // After framing, the quad's focus is expected at X 0, within 1e-5.
                Assert.AreEqual(0.0f, state.State.Focus.X, 1e-5f);
                Bitmap shot = view.TakeScreenshot(new Size(32, 24));
                Assert.AreSame(shot, saved);
                // The frame is read back, not the black of a swapped buffer: background at the rim.
                Assert.AreEqual(Settings.backgroundColour.ToArgb(), shot.GetPixel(0, 0).ToArgb());
                form.Close();
            }
        }
    }
}
