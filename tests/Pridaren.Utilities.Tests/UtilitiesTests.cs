/*
 * Checks three utilities. OutDevice must forward messages to the IOutputService it was given.
 * ReentryGuard must report that it can't be entered only while its scope is open. MathUtil's
 * clamp, wrap, snap and closest-value helpers must give the expected numbers.
 */
using System.Text;
using NUnit.Framework;
using Pridaren.Utilities;

namespace Pridaren.Utilities.Tests
{
    public class UtilitiesTests
    {
        /// <summary>
        /// Records every Out call as "type:text" in one buffer, so a test can compare the exact
        /// text that OutDevice forwarded.
        /// </summary>
        private class Recorder : IOutputService
        {
            public readonly StringBuilder Text = new StringBuilder();
            public void Out(MessageType type, string text) { Text.Append(type).Append(':').Append(text); }
            public void Clear() { Text.Clear(); }
        }

        [Test]
        public void OutDeviceWritesToTheDeviceSet()
        {
            var device = new Recorder();
            OutDevice.Set(device);
            try
            {
                OutDevice.OutLine(MessageType.Error, "bad");
                // OutLine is expected to reach the device as a single Out call, with the
                // environment's newline appended to the text.
                Assert.AreEqual("Error:bad" + System.Environment.NewLine, device.Text.ToString());
                OutDevice.Clear();
                Assert.AreEqual("", device.Text.ToString());
            }
            finally
            {
                // Resetting in finally keeps this recorder out of later tests, even when an
                // assertion fails.
                OutDevice.Set(null);
            }
        }

        [Test]
        public void ReentryGuardBlocksOnlyWhileEntered()
        {
            var guard = new ReentryGuard();
            using (guard.EnterAndExit())
                Assert.IsFalse(guard.CanEnter);
            Assert.IsTrue(guard.CanEnter);
        }

        [Test]
        public void MathUtilClampsWrapsSnapsAndPicks()
        {
            Assert.AreEqual(127, MathUtil.Clamp(300, 0, 127));
            Assert.AreEqual(-24f, MathUtil.Clamp(-30f, -24f, 96f));
            // Wrapping into the range 0 to 360: 370 - 360 gives 10, and below, -10 + 360 gives
            // 350.
            Assert.AreEqual(10, MathUtil.Wrap(370, 0, 360));
            Assert.AreEqual(350, MathUtil.Wrap(-10, 0, 360));
            // Snapping to the nearest multiple of 10: 17 goes up to 20, and -14 goes to -10
            // because -10 is 4 away and -20 is 6 away.
            Assert.AreEqual(20, MathUtil.Snap(17, 10));
            Assert.AreEqual(-10, MathUtil.Snap(-14, 10));
            // 2.6 is 0.4 from 3 and 0.6 from 2, so 3 is picked.
            Assert.AreEqual(3f, MathUtil.Closest(2.6f, 3f, 2f));
        }
    }
}
