using System;
using DccComms;
using NUnit.Framework;

namespace part.Tests
{
    [TestFixture]
    public class DccPluginTests
    {
        static IDccComms Plugin(string name)
        {
            return (IDccComms)Activator.CreateInstance(System.Reflection.Assembly.Load("part").GetType(name), true);
        }

        [Test]
        public void AToolsCallReachesTheMaxNativeSideThroughThePublishedPlugin()
        {
            DccCommsServer.Publish("PartTests", Plugin("MaxDccComms"));
            DccComms.DccComms.Get("PartTests").Call("HIPC_GetObjectFullPath", "spine");
            CollectionAssert.Contains(Module1.Calls, "HIPC_GetObjectFullPath(spine)");
        }

        [Test]
        public void MayaPassesEveryArgumentAsANativeString()
        {
            Plugin("MayaDccComms").CallAsync("HomeMaterialChange", new object[] { "skin", 2, "a/b.dds" });
            CollectionAssert.Contains(Module1.Calls, "HomeMaterialChange(skin, 2, a/b.dds)");
        }
    }
}
