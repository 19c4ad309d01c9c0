using System.Collections.Generic;
using NUnit.Framework;
using Pridaren.Dom.Rendering;
using Pridaren.Graphics;

namespace PridarenDomRendering.Tests
{
    [TestFixture]
    public class RenderGathererTests
    {
        private static TraverseNode Node(RenderMode mode)
        {
            return new TraverseNode { RenderState = new RenderState { RenderMode = mode } };
        }

        [Test]
        public void BucketsAreChosenByIncludeAndExcludeFlags()
        {
            var gatherer = new RenderGatherer();
            TraverseNode solid = Node(RenderMode.Solid), solidLit = Node(RenderMode.Solid | RenderMode.Lit), wire = Node(RenderMode.Wireframe);
            gatherer.Add(solid);
            gatherer.Add(solidLit);
            gatherer.Add(wire);

            Assert.AreEqual(3, gatherer.Count);
            CollectionAssert.AreEquivalent(new[] { solid, solidLit }, gatherer.GetBuckets(RenderMode.Solid));
            CollectionAssert.AreEquivalent(new[] { solid }, gatherer.GetBuckets(RenderMode.Solid, RenderMode.Lit));
            CollectionAssert.AreEquivalent(new[] { solid, wire }, gatherer.GetBuckets(RenderMode.None, RenderMode.Lit));
            Assert.IsTrue(gatherer.Remove(wire));
            Assert.IsFalse(gatherer.Contains(wire));
        }

        [Test]
        public void HitsSortNearestFirst()
        {
            var hits = new List<HitRecord> { new HitRecord { ZMin = 30 }, new HitRecord { ZMin = 10 }, new HitRecord { ZMin = 20 } };
            hits.Sort(new HitRecordComparer());
            Assert.AreEqual(new uint[] { 10, 20, 30 }, hits.ConvertAll(h => h.ZMin).ToArray());
        }
    }
}
