/*
 * Tests the bridge that sends tool calls to DCC plugins: a call made through a DccComms got by
 * name must reach the published Max side, and Maya's async call is given mixed arguments.
 * Module1.Calls records each native call as its name followed by its arguments.
 */
using System;
using DccComms;
using NUnit.Framework;

namespace part.Tests
{
    [TestFixture]
    public class DccPluginTests
    {
        [Test]
        public void AToolsCallReachesTheMaxNativeSideThroughThePublishedPlugin()
        {
            // The Max comms must be published under the name before DccComms.Get can find it.
            DccCommsServer.Publish("PartTests", new MaxDccComms());
            DccComms.DccComms.Get("PartTests").Call("HIPC_GetObjectFullPath", "spine");
            CollectionAssert.Contains(Module1.Calls, "HIPC_GetObjectFullPath(spine)");
        }

        [Test]
        public void MayaPassesEveryArgumentAsANativeString()
        {
            new MayaDccComms().CallAsync("HomeMaterialChange", new object[] { "skin", 2, "a/b.dds" });
            // The integer 2 is recorded as 2 among the string arguments, since each argument is
            // passed in string form.
            CollectionAssert.Contains(Module1.Calls, "HomeMaterialChange(skin, 2, a/b.dds)");
        }
    }
}
