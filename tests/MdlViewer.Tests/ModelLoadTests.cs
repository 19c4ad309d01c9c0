/*
 * Checks ModelData.Load on a binary quad model and on a file without the model tag, and
 * SkeletonData.Load on a two-line text skeleton. The quad test checks the element's indices, its
 * position stream, the element-to-material link by hash, and the fourth bound value. The skeleton
 * test checks that each joint's parent link builds the children list and the world matrices, and
 * that skinning matrices are identity at the bind pose.
 */
using System.IO;
using MdlViewer;
using NUnit.Framework;

namespace MdlViewer.Tests
{
    [TestFixture]
    public class ModelLoadTests
    {
        [Test]
        public void BinaryModelLoadsMeshMaterialAndBound()
        {
            ModelData model = ModelData.Load(Path.Combine(TestContext.CurrentContext.TestDirectory, "quad.mdl"));
            Assert.AreEqual(1, model.elements.Length);
            ModelData.ElementData quad = model.elements[0];
            Assert.AreEqual(new ushort[] { 0, 1, 2, 3 }, quad.indices);
            // The position stream of the four vertices, read through the element's stride.
            Assert.AreEqual(new float[] { -1, -1, 0, 1, -1, 0, -1, 1, 0, 1, 1, 0 }, quad.vertexStreams[0].data);
            // The element refers to its material by hash, so the element's hash must equal the
            // first material's instance hash.
            Assert.AreEqual(model.materials[0].materialInstanceHash, quad.materialHash);
            Assert.AreEqual("quad.mat", model.materials[0].filename);
            Assert.AreEqual(1.5f, model.bound[3]);
        }

        [Test]
        public void FileWithoutTheModelTagIsNotAModel()
        {
            string file = Path.GetTempFileName() + ".mdl";
            File.WriteAllBytes(file, new byte[] { (byte)'X', (byte)'M', 1, 2 });
            // The bytes do not begin with the tag the loader needs, so Load is expected to return
            // null rather than throw.
            Assert.IsNull(ModelData.Load(file));
            File.Delete(file);
        }

        [Test]
        public void SkeletonTextChainsJointsToTheirParents()
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] {
                "a1 4294967295 0 0 0 1 0 1 0",
                "b2 0 0 0.7071068 0 0.7071068 0 2 0" });
            SkeletonData skeleton = SkeletonData.Load(file);
            File.Delete(file);

            // Joint names are read as hexadecimal, so b2 becomes 0xb2.
            Assert.AreEqual(0xb2u, skeleton.m_joints[1].name);
            CollectionAssert.AreEqual(new uint[] { 1 }, skeleton.m_joints[0].children);
            // The child sits 2 above its parent, which sits 1 above the origin.
            Assert.AreEqual(3f, skeleton.m_joints[1].matrix.Row3.Y, 1e-5);
            // At the bind pose every skinning matrix is the identity.
            Assert.AreEqual(1f, skeleton.m_joints[1].skinningMatrix.M11, 1e-5);
            Assert.AreEqual(0f, skeleton.m_joints[1].skinningMatrix.M41, 1e-5);
        }
    }
}
